/*
 * One purchasable diamond pack in the shop list, showing its amount, yen price, name, picture and
 * a bonus percentage compared with a base pack. A click asks for confirmation, and on yes the pack
 * data travels through OnClickMsgOK into the BuyProduct coroutine, which calls the purchase
 * service. Success adds the amount to the player's diamonds, sends revenue events and fires the
 * static completion callback. Failure shows a cancel or error dialog.
 */
using pellaNo;
using pellaNo.Manager;
using pellaNo.Rendering;
using pellaNo.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sollevik;

public class IAPContentButton : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every button; whichever owner assigned it last is told about each
	/// successful purchase.
	/// </summary>
	public static Action buyProductCompleteDelegate = null;
	
	private IAPSettingData data;
	[SerializeField]
	private Image itemPic;
	[SerializeField]
	private Text itemAmountText;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private Text salePercentText;
	[SerializeField]
	private Text productName;
	[SerializeField]
	private GameObject saleObj;
	
	public void Initialize(IAPSettingData _data)
	{
		this.data = _data;
		SetContents();
	}
	
	public void SetContents()
	{
		this.itemAmountText.text = this.data.ItemAmount.ToString();
		this.priceText.text = "￥" + this.data.Price.ToString();
		this.productName.text = this.data.ProductName;
	}
	
	public void SetSaleData(IAPSettingData baseData)
	{
		if(baseData.ItemAmount == this.data.ItemAmount && baseData.Price == this.data.Price)
		{
			this.saleObj.SetActive(false);
			return;
		}
		// A zero here would make the computed base amount zero, and the later percentage would
		// divide by it.
		if(baseData.ItemAmount == 0 || this.data.Price == 0)
		{
			this.saleObj.SetActive(false);
			return;
		}
		
		// Amount the base pack's rate would give for this price. For example, a base pack of 10
		// for 100 yen and this pack of 60 for 500 yen give 50, so the extra is 10 and the percent
		// is 100*10/50 = 20.
		int salePrice = (int)((float)this.data.Price / baseData.Price * baseData.ItemAmount);
		if(this.data.ItemAmount == salePrice)
		{
			this.saleObj.SetActive(false);
			return;
		}
		
		int saleItemAmount = this.data.ItemAmount - salePrice;
		int salePercent = (int)(100f * saleItemAmount / salePrice);
		this.salePercentText.text = salePercent.ToString() + "％";
	}
	
	public void OnClickAction()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
		object param = new object();
		// The pack data is handed to the dialog as its parameter and comes back to OnClickMsgOK as
		// the object to cast.
		param = this.data;
		
		HudController.GetInstance().ShowYesNoModalDialog("購入確認", this.data.ProductName + "を購入しますか", OnClickMsgOK, param, null, "はい", "いいえ");
	}
	
	IEnumerator BuyProduct(IAPSettingData apData)
	{
		yield return new WaitForEndOfFrame();
		IPurchaseService service = Service.GetService<IPurchaseService>();
		string productId = apData.ProductId;
		gtLogger.Log("ProductID: " + productId);
		HudController.GetInstance().LoadingObj.SetActive(true);
		service.Create(productId, (model) => {
			// CurrencyInfo model -> ユーザーの通貨情報（金額のみ返ってくるわけではない
			HudController.GetInstance().LoadingObj.SetActive(false);
			gtLogger.Log("Add Diamond: " + apData.ItemAmount);
			KwGameManager.Instance.PlayerInfo.Diamond += apData.ItemAmount;
			AsatPlugin.EventWithPrice("mira001", "JPY", (double)apData.Price, 1);
			com.adjust.sdk.AdjustEvent adEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
			adEvent.setRevenue(apData.Price, "JPY");
			com.adjust.sdk.Adjust.trackEvent(adEvent);
			gtLogger.Log("Send buy ping:" + apData.Price);
			HudController.GetInstance().ShowModalDialog("購入確認", apData.ProductName + "を購入しました", null, null, "はい");
			
			if(buyProductCompleteDelegate != null)
			{
				buyProductCompleteDelegate();
			}
		}, (error) => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			// Code 2 gets the cancellation message; any other code shows an error with the code
			// and logs every payload value.
			if(error.Code == 2)
			{
				HudController.GetInstance().ShowModalDialog("確認", "購入処理はキャンセルされました", null, null, "はい");
			}
			else
			{
				HudController.GetInstance().ShowModalDialog("エラー", "ダイヤモンドの購入に失敗しました [" + error.Code + "]", null, null, "はい");
				
				string logStr = string.Empty;
				foreach (string key in error.Payload.Keys) {
					logStr += error.Payload[key] + "\n";
				}
				Debug.LogError("BuyProduct error: " + logStr);
			}
		});
	}
	
	public void SetItemPic(Sprite pic)
	{
		this.itemPic.sprite = pic;
	}
	
	public void OnClickMsgOK(object data)
	{
		IAPSettingData skinData = (IAPSettingData)data;
		StartCoroutine(BuyProduct(skinData));
	}
}
