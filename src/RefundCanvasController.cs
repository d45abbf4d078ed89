/*
 * Drives the refund notice dialog. It fetches the paid and free currency balance from a wallet
 * service and fills the notice texts with the service-end and refund-deadline dates. It switches
 * one dialog between the refund page and the kessai page, hiding and reopening it with short
 * Invoke delays, and the scroll view is revealed only afterwards. The refund button relies on the
 * cached balance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine.UI;

public class RefundCanvasController : MonoBehaviour {
	/// <summary>
	/// Placeholders {0} to {2} take the service-end year, month and day, {3} the total currency,
	/// {4} the paid part and {5} the free part.
	/// </summary>
	private const string mainTextString
	= "返金の受付につきまして\n \nMiraMiraは{0}年{1}月{2}日をもちましてサービス終了致します。\nサービス終了に伴い未使用の有償ダイヤモンドをお持ちのお客様に\n払い戻しの受付を行っております。\n払い戻しの申請ページにて各種情報をご入力賜りますようお願い申し上げます。\n<color=red>所持ダイヤモンド ：{3}(有償：{4}個  無償：{5}個）</color>";
	private const string subTextString
	= "【注意事項】\n・払戻し対象は有償購入分のダイヤモンドのみであり、無償配布分のダイヤモンドは払戻し対象外です。\n・払戻し手続が完了するまで「MIRAMIRA」のアンインストールを行わないでください。\n・ドメイン指定受信をされている方は、@support-mail.exampleを受信できるように設定をお願いいたします。\n・申請内容に虚偽や不備がある場合は払戻しをいたしかねます。\n・ご登録いただいた個人情報は、資金決済法に基づく払戻手続のためにのみ利用し、株式会社enishのプライバシーポリシーに従い管理いたします。\n・払い戻し期限につきまして、{0}年{1}月{2}日 {3}:00にて受付を終了とさせていただくため、それ以降は払い戻しの申請を行う事は出来ません。何卒ご了承賜りますようお願い申し上げます。";
	
	private const string mainTextOnTitleString
		= "返金の受付につきまして\n \nMiraMiraは{0}年{1}月{2}日をもちましてサービス終了致しました。\nサービス終了に伴い未使用の有償ダイヤモンドをお持ちのお客様に\n払い戻しの受付を行っております。\n払い戻しの申請ページにて各種情報をご入力賜りますようお願い申し上げます。\n<color=red>所持ダイヤモンド ：{3}(有償：{4}個  無償：{5}個）</color>";
	/// <summary>
	/// Unlike subTextString, this text has no placeholders and is assigned as it stands.
	/// </summary>
	private const string subTextOnTitleString
		= "【注意事項】\n・払戻し対象は有償購入分のダイヤモンドのみであり、無償配布分のダイヤモンドは払戻し対象外です。\n・払戻し手続が完了するまで「MIRAMIRA」のアンインストールを行わないでください。\n・ドメイン指定受信をされている方は、@support-mail.exampleを受信できるように設定をお願いいたします。\n・申請内容に虚偽や不備がある場合は払戻しをいたしかねます。\n・ご登録いただいた個人情報は、資金決済法に基づく払戻手続のためにのみ利用し、株式会社enishのプライバシーポリシーに従い管理いたします。\n・払い戻し期限につきまして、2016年6月27日 11:00にて受付を終了とさせていただくため、それ以降は払い戻しの申請を行う事は出来ません。何卒ご了承賜りますようお願い申し上げます。";
	public Text mainText;
	public Text subText;

	public ModalDialogController dialogController;
	[SerializeField]
	private ScrollRect rect;
	/// <summary>
	/// Stays null until a balance request succeeds, and OnClickRefundPageButton treats null as
	/// having no paid currency.
	/// </summary>
	private Sollevik.Balance _balance;

	[SerializeField] private GameObject[] mainObjects;
	[SerializeField] private GameObject[] kessaiObject;
	public GameObject closeButton;

	/// <summary>
	/// Fills both texts inside the balance callbacks. On failure the main text shows the player's
	/// diamond count as both total and free, with 0 paid. The scroll is reset to the top before,
	/// inside and after the request, whichever way the callback arrives.
	/// </summary>
	public void InitializeText()
	{
		rect.verticalNormalizedPosition = 1;
		Sollevik.IWalletService wallet = Sollevik.Service.GetService<Sollevik.IWalletService> ();
		wallet.Balance (
		delegate(Sollevik.Balance balance) {
			_balance = balance;
			// After the stop-service time the notice says the service has ended.
			bool ended = (KwGameManager.closeStatus.stop_serviceDate - System.DateTime.UtcNow).TotalSeconds < 0;
			mainText.text = string.Format(ended ? mainTextOnTitleString : mainTextString, KwGameManager.closeStatus.stop_serviceDate.Year, KwGameManager.closeStatus.stop_serviceDate.Month, KwGameManager.closeStatus.stop_serviceDate.Day, balance.PaidCurrency + balance.FreeCurrency, balance.PaidCurrency, balance.FreeCurrency);
			subText.text = string.Format(subTextString, KwGameManager.closeStatus.stop_refundDate.Year, KwGameManager.closeStatus.stop_refundDate.Month, KwGameManager.closeStatus.stop_refundDate.Day, KwGameManager.closeStatus.stop_refundDate.Hour);
			rect.verticalNormalizedPosition = 1;
		},
		delegate(Sollevik.Error obj) {
			Debug.LogError (obj);
			Debug.LogWarning (obj.Code + ":" + obj.Message);
			mainText.text = string.Format(mainTextString, KwGameManager.closeStatus.stop_serviceDate.Year, KwGameManager.closeStatus.stop_serviceDate.Month, KwGameManager.closeStatus.stop_serviceDate.Day, KwGameManager.GetInstance().PlayerInfo.Diamond.ToString(), 0, KwGameManager.GetInstance().PlayerInfo.Diamond.ToString());
			subText.text = string.Format(subTextString, KwGameManager.closeStatus.stop_refundDate.Year, KwGameManager.closeStatus.stop_refundDate.Month, KwGameManager.closeStatus.stop_refundDate.Day, KwGameManager.closeStatus.stop_refundDate.Hour);
			rect.verticalNormalizedPosition = 1;
		});

		rect.verticalNormalizedPosition = 1;
	}
	/// <summary>
	/// The scroll view stays hidden until ShowContent runs 0.3 s after the dialog opens.
	/// </summary>
	public void ShowDialog()
	{

		closeButton.SetActive (false);
		KwGameManager.Instance.DisableMoveSceneCamera();
		foreach (GameObject obj in mainObjects) {
			obj.SetActive (true);
		}
		foreach (GameObject obj in kessaiObject) {
			obj.SetActive (false);
		}
		dialogController.titleText.text = "返金の受付に関して";
		rect.gameObject.SetActive (false);
		dialogController.ShowDialog ();
		Invoke ("ShowContent",0.3f);

	}

	/// <summary>
	/// Title-screen variant: it always uses the ended wording and the fixed notes text. On failure
	/// only the scroll is reset, and both texts keep their earlier content.
	/// </summary>
	public void InitializeTitleRefundText()
	{
		rect.verticalNormalizedPosition = 1;
		Sollevik.IWalletService wallet = Sollevik.Service.GetService<Sollevik.IWalletService> ();
		wallet.Balance (
			delegate(Sollevik.Balance balance) {
				_balance = balance;
				mainText.text = string.Format(mainTextOnTitleString, KwGameManager.closeStatus.stop_serviceDate.Year, KwGameManager.closeStatus.stop_serviceDate.Month, KwGameManager.closeStatus.stop_serviceDate.Day, balance.PaidCurrency + balance.FreeCurrency, balance.PaidCurrency, balance.FreeCurrency);
				subText.text = subTextOnTitleString;
				rect.verticalNormalizedPosition = 1;
			},
		             delegate(Sollevik.Error obj) {

				rect.verticalNormalizedPosition = 1;});

	}

	/// <summary>
	/// Mirrors ShowDialog for the kessai page: the close button is shown, the main objects are
	/// hidden and the kessai objects are shown.
	/// </summary>
	public void ShowKessai()
	{
		closeButton.SetActive (true);
		KwGameManager.Instance.DisableMoveSceneCamera();
		foreach (GameObject obj in mainObjects) {
			obj.SetActive (false);
		}
		foreach (GameObject obj in kessaiObject) {
			obj.SetActive (true);
		}
		rect.gameObject.SetActive (false);
		dialogController.titleText.text = "資金決済法に基づく表示";
		dialogController.ShowDialog ();

		Invoke ("ShowContent",0.3f);

	}

	/// <summary>
	/// The position is set both before and after activation, and again 0.3 s later through
	/// SetNormalize, so the view ends at the top even if layout shifts it after activation.
	/// </summary>
	private void ShowContent()
	{ 
		rect.verticalNormalizedPosition = 1;
		rect.gameObject.SetActive (true);
		rect.verticalNormalizedPosition = 1;
		Invoke ("SetNormalize",0.3f);
	}
	private void SetNormalize()
	{
		rect.verticalNormalizedPosition = 1;
	}
	/// <summary>
	/// Re-enables the scene camera movement that ShowDialog and ShowKessai disabled.
	/// </summary>
	public void HideDialog()
	{
		KwGameManager.Instance.EnableMoveSceneCamera();
		dialogController.HideDialog();
	}

	/// <summary>
	/// 払い戻しページボタンをタップ
	/// </summary>
	public void OnClickRefundPageButton ()
	{
		// A failed or pending balance request and a zero paid balance both end in the same notice
		// dialog instead of the refund page.
		if (_balance == null) {
			Debug.LogWarning ("課金情報が取れない");
		}
		if(_balance == null || _balance.PaidCurrency <= 0){

			KwGameManager.GetInstance ().ShowLergeSizeDialog ("確認","有償ダイヤがありません");
				return;

		}
		KwGameManager.BeginCoroutine (OpenRefundPage ());
	}


	/// <summary>
	/// Requests a token from the refund API, whose base addresses can be overridden by environment
	/// variables, then opens the payback page with that token. The platform is always sent as
	/// android. On an HTTP error the routine only logs and stops.
	/// </summary>
	private IEnumerator OpenRefundPage()
	{
		var uri = string.Empty;
		
		string platform = "ios";
		string paybackPage = string.Empty;
		platform = "android";
		// uri
		uri = (System.Environment.GetEnvironmentVariable("GAME_REFUND_API_URL") ?? "https://api.refund-service.example") + "/v1/transition/token/payback?app_id=YOUR_APP_ID&platform="+platform+"&sdkrev=1.20.5";
		// paybackPage
		paybackPage = System.Environment.GetEnvironmentVariable("GAME_REFUND_PAGE_URL") ?? "https://payback.refund-service.example";
		// headers
		var headers = new Dictionary<string, string>();
		// The headers carry the SDK API key and the current session id; a null body keeps the WWW
		// request a GET.
		headers.Add("SOLLEVIK_APIKEY", Sollevik.ConfigUtility.GetSdk().ApiKey);
		headers.Add("SOLLEVIK_SESSID", Sollevik.Service.GetService<Sollevik.IPlatform>().GetSession().SessionId);
		
		byte[] body = null;
		var www = new WWW(uri, body, headers);
		
		yield return www;
		
		if(www.error != null) {
			Debug.Log(www.error);
			yield break;
		}
		
		// A reply that is not a JSON object leaves result null, and the indexer then throws.
		Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
		var token = result["token"] as string;
		Application.OpenURL(paybackPage+"/top?t="+token);
	}


	//TokushoDialogController
	private TokushoDialogController tokushoDialogController;
	public GameObject tokushoDialogPrefab;
	/// <summary>
	/// Hides the refund dialog and opens the tokusho dialog, creating it once and caching it. Its
	/// close callback destroys it, clears the cache and reopens the refund page.
	/// </summary>
	public void OnClickTokusho()
	{
		dialogController.HideDialog ();
		if(tokushoDialogController == null)
		{
			var obj = HudController.GetInstance().CreateObject(tokushoDialogPrefab, HudController.GetInstance().popupParent,Vector3.zero);
			obj.name = "TokushoDialogController";
			obj.gameObject.SetActive(true);
			tokushoDialogController = obj.GetComponent<TokushoDialogController>();
		}
		tokushoDialogController.Initialize( ()=> {
			GameObject.Destroy(tokushoDialogController.gameObject);
			tokushoDialogController = null;
			ShowDialog();
		});
	}

	public void OnClickKiyakuButton()
	{
		Sollevik.IAgreementService agreementService = Sollevik.Service.GetService<Sollevik.IAgreementService>();
		agreementService.ShowUsePolicy(
			delegate(Sollevik.Model model) {
				return;
			},
			delegate(Sollevik.Error error) {
				return;
			}
			);
	}
	
	/// <summary>
	/// 資金決済法に基づく表示をタップ
	/// </summary>
	public void OnClickKessai()
	{
		// ShowKessai runs 0.5 s after the hide and reuses the same dialog.
		dialogController.HideDialog ();

		Invoke ("ShowKessai",0.5f);
	}

	

	/// <summary>
	/// close
	/// </summary>
	public void OnClickClose()
	{
		// Leaving the kessai page reloads the title-screen texts, then reopens the refund page
		// after 0.5 s.
		closeButton.SetActive (false);
		dialogController.HideDialog ();
		InitializeTitleRefundText ();
		Invoke  ("ShowDialog",0.5f);
	}
}
