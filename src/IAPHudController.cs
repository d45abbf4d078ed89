/*
 * Runs the diamond shop panel. Opening it clears old buttons, slides the panel in and starts an
 * asynchronous chain: age verification, then a birthday form when needed, then the product list
 * from the purchase service. The first six products become IAPSettingData entries sorted by price,
 * and each gets a button whose bonus is measured against the cheapest pack. A successful purchase
 * triggers a delayed re-fetch of the list. The loading overlay is turned on before each service
 * call and off in its callbacks.
 */
using System;
using UnityEngine;
using pellaNo;
using pellaNo.Manager;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine.UI;

using Sollevik;

public class IAPHudController : HudControllerBase
{
	[SerializeField]
	private Transform contentsTop;
	[SerializeField]
	private IAPContentButton contentsButtonPrefab;
	[SerializeField]
	private OfferWallController offerWallObject;
	
	[SerializeField]
	private Sprite[] iapSpriteArray;
	
	[SerializeField]
	private Text stateMessage;
	
	/// <summary>
	/// Created in Start; callers must clear it before GetProductList, which only appends.
	/// </summary>
	private List<IAPSettingData> iapSettingSet;
	
	/// <summary>
	/// Unix seconds of the last accepted open; zero lets the first open through.
	/// </summary>
	uint lastOpenTime = 0;
	
	private void Start()
	{
		iapSettingSet = new List<IAPSettingData>();
		
		this.gameObject.SetActive(false);
	}
	
	public void ShowDiamondShop()
	{
		// Ignores an open less than two seconds after the previous accepted one, e.g. at 1002
		// after 1001.
		if(gtHelpers.SecondsSince1970() - this.lastOpenTime < 2)
		{
			return;
		}
		
		this.lastOpenTime = gtHelpers.SecondsSince1970();
		
		InitializeDiamondShop();
		this.StartShowAnimation();
		this.ClearObject();
	}
	
	public void InitializeDiamondShop()
	{
		HideStateMessage();
		InitializeData();
	}
	
	public void OnClickOfferWallButton()
	{
		this.offerWallObject.StartShowAnimation(0.3f);
	}
	
	private void InitializeData()
	{
		// Null only before Start has run, in which case nothing is fetched.
		if(this.iapSettingSet == null)
		{
			return;
		}
		
		this.iapSettingSet.Clear();
		HudController.GetInstance().LoadingObj.gameObject.SetActive(true);
		if(KwGameManager.closeStatus.warn_payment) {
			
			KwGameManager.Instance.ShowLergeSizeDialog("確認", KwGameManager.closeStatus.warn_payment_message);
		}
		IAgeVerificationService verifyService = Service.GetService<IAgeVerificationService>();
		verifyService.Verify((model) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			gtLogger.Log("Age Verification: " + model.Birthmonth);
			// A birth month of 9999-99 sends the user to the birthday form instead of the product
			// list.
			if(model.Birthmonth == "9999-99") {
				
				HudController.GetInstance().ShowInputUserBirthdayDialog(InputUserBirthdayDialogButtonClicked, InputUserBirthdayDialogCancelButtonClicked);
			}
			else
			{
				GetProductList();
			}
		}, () => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			HudController.GetInstance().ShowInputUserBirthdayDialog(InputUserBirthdayDialogButtonClicked, InputUserBirthdayDialogCancelButtonClicked);
		}, (error) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			HudController.GetInstance().ShowModalDialog("エラー", "年齢認証に失敗\n" + error.Message, null, null, "はい");
			string logStr = string.Empty;
			foreach (string key in error.Payload.Keys) {
				logStr += error.Payload[key] + "\n";
			}
			Debug.LogError("IAgeVerificationService Verify error: " + logStr);
		});
	}
	
	private void ClearObject()
	{
		// Clear old items
		Transform[] destroyObj = this.contentsTop.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren also returns contentsTop itself and every deeper descendant, so
		// the root is skipped; Destroy takes effect at frame end.
		for (int i = 0; i < destroyObj.Length; ++i)
		{
			if(this.contentsTop.transform == destroyObj[i].transform)
			{
				continue;
			}
			Destroy(destroyObj[i].gameObject);
		}
	}
	
	private void InitializeDiamondShopContent()
	{
		ClearObject();
		
		IAPSettingData lastShopData = null;
		
		IAPSettingData item;
		for (int i = 0; i < this.iapSettingSet.Count; ++i)
		{
			item = iapSettingSet[i];
			// The list is sorted by ascending price, so the first entry is the cheapest pack and
			// is the bonus base for every button, including its own, which then shows no bonus.
			if(i == 0)
			{
				lastShopData = item;
			}
			IAPContentButton contentItem = Instantiate(this.contentsButtonPrefab);
			contentItem.name = i.ToString();
			contentItem.transform.SetParent(this.contentsTop);
			contentItem.transform.localScale = Vector3.one;
			contentItem.Initialize(item);
			
			if(lastShopData != null)
			{
				contentItem.SetSaleData(lastShopData);
			}
			
			// Needs at least as many sprites as buttons, up to six.
			contentItem.SetItemPic(this.iapSpriteArray[i]);
			
			// Set on every pass, so this controller receives completions from all buttons.
			IAPContentButton.buyProductCompleteDelegate = buyProductCompleteCallback;
		}
	}
	
	IEnumerator WaitForSomeSeconds(float time, Action onFinish = null)
	{
		yield return new WaitForSeconds(time);
		if(onFinish != null)
		{
			onFinish();
		}
	}
	
	void buyProductCompleteCallback()
	{
		// Waits 1.5 seconds before clearing and re-fetching the product list.
		StartCoroutine(WaitForSomeSeconds(1.5f, ()=>{
			RegetProductList();
		}));
		gtLogger.Log("buyProductCompleteCallback");
	}
	
	public void OnClickCloseButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// The panel is deactivated only after the slide-out tween completes.
		HudHideAnimation(0.5f, () => {
			this.gameObject.SetActive(false);
		});
	}
	
	private void InputUserBirthdayDialogButtonClicked(object data)
	{
		var birthYear = HudController.GetInstance().InputBirthYear;
		var birthMonth = HudController.GetInstance().InputBirthMonth;
		
		// Year must be exactly four digits and month exactly two, e.g. 1980 and 07; any other
		// input shows an error whose OK reopens the form.
		bool regValid = true;
		
		//	正規表現による数字チェック
		if(!Regex.IsMatch(birthYear,@"\A\d{4}\Z"))
		{
			regValid = false;
		}
		if(!Regex.IsMatch(birthMonth,@"\A\d{2}\Z"))
		{
			regValid = false;
		}
		
		if(!regValid) {
			
			HudController.GetInstance().ShowModalDialog("エラー", "誕生日は年4桁、月2桁で入力して下さい\n(例：1980 07)", (dialogData) => {
				HudController.GetInstance().ShowInputUserBirthdayDialog(InputUserBirthdayDialogButtonClicked, InputUserBirthdayDialogCancelButtonClicked);
			}, null, "はい");
			return;
		}
		
		HudController.GetInstance().LoadingObj.gameObject.SetActive(true);
		IAgeVerificationService service = Service.GetService<IAgeVerificationService>();
		// Sent as year-month, e.g. 1980-07; on success the product list is fetched.
		string verifyFormat = birthYear + "-" + birthMonth;
		service.Register(verifyFormat, (model) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			GetProductList();
		}, (error) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			// Codes 10000 and 10012 get their own messages; others show the raw code.
			switch (error.Code)
			{
			case 10000:
				HudController.GetInstance().ShowModalDialog("エラー", "誕生月が不正です\n半角数字2ケタで入力してください", null, null, "はい");
				break;
			case 10012:
				HudController.GetInstance().ShowModalDialog("エラー", "誕生日として未来は設定できません", null, null, "はい");
				break;
			default:
				HudController.GetInstance().ShowModalDialog("エラー", "誕生日登録時にエラーが発生しました\nエラー番号：" + error.Code, null, null, "はい");
				break;
			}
		});
	}
	
	private void InputUserBirthdayDialogCancelButtonClicked(object data)
	{
		// Cancelling the form closes the whole shop.
		OnClickCloseButton();
	}
	
	private void GetProductList()
	{
		IPurchaseService iapService = Service.GetService<IPurchaseService>();
		
		HudController.GetInstance().LoadingObj.gameObject.SetActive(true);
		iapService.GetProductList((productList) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			gtLogger.Log("productList count:" + productList.TotalCount);
			// Keeps at most the first six products; Currency becomes the item amount and Payment
			// becomes the price.
			for(int i = 0 ; i < productList.TotalCount; i ++)
			{
				if(i >= 6)
				{
					break;
				}
				Sollevik.Product infoData = productList.List[i];
				gtLogger.Log("[Product] Currency:" + infoData.Currency + " Payment:" + infoData.Payment);
				this.iapSettingSet.Add(new IAPSettingData(infoData.ProductId, infoData.Name, infoData.Currency, infoData.Payment));
			}
			
			this.iapSettingSet.Sort((a, b) => {
				return a.Price - b.Price;
			});
			
			InitializeDiamondShopContent();
			
			// With no products the list stays empty and the restriction message is shown.
			if(productList.TotalCount != 0)
			{
				HideStateMessage();
			}
			else
			{
				ShowStateMessage("制限により現在購入できる商品はありません");
			}
		}, (error) => {
			HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
			string logStr = string.Empty;
			foreach (string key in error.Payload.Keys) {
				logStr += error.Payload[key] + "\n";
			}
			Debug.LogError("GetProductList error: " + logStr);
			HudController.GetInstance().ShowModalDialog("エラー", "商品リストの取得に失敗 [" + error.Code + "]", null, null, "はい");
		});
	}
	
	public void RegetProductList()
	{
		// Called after a purchase; clearing first keeps the appended list free of duplicates.
		ClearProductList();
		GetProductList();
	}
	
	private void ClearProductList()
	{
		this.iapSettingSet.Clear();
	}
	
	private void HideStateMessage()
	{
		this.stateMessage.gameObject.SetActive(false);
	}
	
	private void ShowStateMessage(string newMessage)
	{
		this.stateMessage.text = newMessage;
		this.stateMessage.gameObject.SetActive(true);
	}
}
