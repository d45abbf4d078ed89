/*
 * Provides an in-game debug panel whose GameObject SwitchMenu shows or hides, accepting at most
 * one toggle per wall-clock second, and hides the debug HUD on each toggle. Start hides the panel
 * and reads two saved integer settings. A birthday dialog checks the year and month, registers
 * them with the age-verification service, and then requests the product list. Each step of that
 * flow appends its result to debugText. A location debug flag is kept as 0 or 1 in the shared
 * variable table under "debug_1".
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using pellaNo.gtDebug;
using System.Text.RegularExpressions;
using Sollevik;
using App.Model.Master;

public class DebugMenu : MonoBehaviour
{
	/// <summary>
	/// Epoch second before which SwitchMenu ignores calls; it starts at 0, so the first call is
	/// always accepted.
	/// </summary>
	private uint nextSwichCheck;
	private DebugHud debugHud;

	private int connectState;

	private GUIStyle textStyle = new GUIStyle();
	private GUIStyleState textStyleState = new GUIStyleState();

	private DebugMenuState state;

	private KwServerRequest request;

	private int debugCustomize = 0;
	private Texture2D bg = null;
	private Vector2 variableScroll = new Vector2();
	private Vector2 questScroll = new Vector2();
	private int interiorDebug = 0;

	void Start()
	{
		bg = new Texture2D(1, 1);
		SetTextSyle();
		debugHud = KwGameManager.GetInstance().GetDebugHudObject();
		// The panel starts hidden and appears only when SwitchMenu is called.
		gameObject.SetActive(false);

		debugCustomize = PlayerPrefs.GetInt("DebugCustomize", 0);

		interiorDebug = PlayerPrefs.GetInt("DebugInterior", 0);
	}

	public void SwitchMenu()
	{	
		
		uint now = gtHelpers.SecondsSince1970(false);
		// Example: a call at second 100 sets this to 101, so another call within the same second
		// returns here.
		if (now < nextSwichCheck) return;

		gameObject.SetActive (!gameObject.activeSelf);

		nextSwichCheck = now + 1;		

		CloseAllSubMenu();

		SwitchDebugHud(false);
	}

	public void SetTextSyle()
	{
		textStyleState.textColor = Color.white;
		textStyle.fontSize = 14;
		textStyle.fontStyle = FontStyle.Bold;
		textStyle.normal = textStyleState;
	}

	private void ShowVariables()
	{
	}
		
	private string debugText = "";
	private bool GetLocationDebugState()
	{
		// True only when the stored value is exactly 1; any other value reads as off.
		return (pellaNo.gtVariableTable.GetValue("debug_1") == 1) ? true : false;
	}

	private void ToggleLocationDebugState()
	{	
		
		// Any value other than 1 becomes 1, so the flag settles to 0 or 1 after one toggle.
		pellaNo.gtVariableTable.SetValue("debug_1", GetLocationDebugState() ? 0 : 1);
	}

	private string travelTaget = "移動先を入力";
	private void ShowDebugTravel()
	{
		
	}

	private string addDiamondText = "1";
	private void ShowDebugAtlas()
	{
		
	}
					
	private void ShowMainMenu()
	{
	}
				

	#region Purchase Method

	void OnProductListNotify(List<AppProduct> productList)
	{
		debugText += "Start OnProductListNotify\n";
		// An empty list leaves only the header line in debugText.
		foreach (AppProduct appProduct in productList) {
			debugText += appProduct.Name + ":" + appProduct.Payment + "\n";
		}
	}

	void OnProductError(Sollevik.Error error)
	{	
		debugText += "[OnProductError]\n" + error.Code + ":" + error.Message + "\n";
		if (error.Code == 10104) {
			debugText += "年齢確認がまだされて無いよ\n";
		}
	}

	void InputUserBirthdayDialogButtonClicked (object data)
	{
		string year = HudController.GetInstance ().InputBirthYear;
		string month = HudController.GetInstance ().InputBirthMonth;

		// Both checks run, and one failed result is enough to reject the input. For example, year
		// "1980" with month "07" passes, while "80" with "7" fails both.
		bool isAllOk = true;
		// 年がnumber4桁か
		if (!Regex.IsMatch(year, @"\A\d{4}\Z")) {
			isAllOk = false;
		}
		// 月もnumber2桁か
		if (!Regex.IsMatch(month, @"\A\d{2}\Z")) {
			isAllOk = false;
		}

		if (!isAllOk) {
			HudController.GetInstance().ShowModalDialog(
				"エラー", "誕生日は年4桁、月2桁で入力して下さい\n(例：1980 07)",
				(object dialogData) => {
					// The error dialog reopens the birthday dialog with this same handler, so the
					// user is asked again until both values match.
					HudController.GetInstance().ShowInputUserBirthdayDialog(
						new InputUserBirthdayModalDialogController.ButtonClicked(InputUserBirthdayDialogButtonClicked),
						null, null
					);
				},
				null, "はい"
				);
			return;
		}

		IAgeVerificationService ageService = Sollevik.Service.GetService<IAgeVerificationService>();
		// Example: "1980" and "07" become "1980-07".
		string setBirthday = year + "-" + month;

		ageService.Register(setBirthday, (AgeVerification model)=>{
			debugText += "regist birthmonth: " + model.Birthmonth;

			// The product list is requested only after registration succeeds; the failure callback
			// does nothing.
			App.Service.PurchaseService.GetProductList(OnProductListNotify, OnProductError);
		}, (Sollevik.Error data)=>{

		});
	}

	#endregion

	private void CloseAllSubMenu()
	{
	}

	private void SwitchDebugHud(bool isActive)
	{
		// The HUD is fetched again here rather than relying on the reference cached in Start.
		debugHud = KwGameManager.GetInstance().GetDebugHudObject();
		
		if (debugHud) 
		{
			// If the HUD is already in the requested state, nothing changes.
			if (debugHud.isActive == isActive) return;
			
			if (isActive) 
			{
				debugHud.AlwaysDisplayHud();
			}else 
			{
				debugHud.AlwaysDisplayHud();
				debugHud.SetActive(true);
			}
		}
	}

	private void SwitchGameObject (GameObject obj)
	{
		if (obj) {

			if (obj.activeSelf)
				obj.SetActive (false);
			else
				obj.SetActive (true);
		}
	}

	public void DebugAddDiamond(int times)
	{
		
	}
}
