/*
 * A shop item button that shows a KwShopItemData's amount and diamond price, picks its status icon
 * by item type, and can show a sale percentage measured against a base item. Initialize must run
 * before SetContents, SetSaleData or GetItemName, since each of them reads settingData. Clicks go
 * through OnClickAction to the callback set by SetOnClickCallBack, which receives the button
 * itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using beltelio;

public class GameCurrencyButton : MonoBehaviour {

	private KwShopItemData settingData;
	
	[SerializeField] private Text itemAmountText;
	[SerializeField] private Text priceText;

	[SerializeField] private Text salePercentText;
	[SerializeField] private GameObject saleObj;

	[SerializeField] private Image iconImage;
	[SerializeField] private StatusIcon statusIcon;

	private GameCurrencyButtonClickCallBack clickCallBack;
	
	public delegate void GameCurrencyButtonClickCallBack ( GameCurrencyButton button );

	public void Initialize(KwShopItemData _data)
	{
		settingData = _data;
		SetContents();
	}

	public Sprite GetIconSprite()
	{
		return iconImage.sprite;
	}

	public KwShopItemData GetSettingData()
	{
		return settingData;
	}

	public void SetContents()
	{
		itemAmountText.text = settingData.Amount.ToString();
		priceText.text = settingData.Diamond.ToString();

		// Types other than "cash" and "energy" leave the icon as it was.
		if(settingData.Type == "cash")
		{
			statusIcon.SetIcon("cash");
		}
		else if( settingData.Type == "energy")
		{
			statusIcon.SetIcon("energy");
		}
	}

	public void SetSaleData ( KwShopItemData baseData )
	{
		if (settingData.Type == "energy") {
			saleObj.SetActive (false);
		}

		// Matching the base in both amount and price hides the marker; this is the case when the
		// base item is compared with itself.
		if (baseData.Amount == settingData.Amount && baseData.Diamond == settingData.Diamond) {
			saleObj.SetActive (false);
		} else {
			if (baseData.Amount == 0 || settingData.Diamond == 0) {
				// 基準Diamond :0 なら計算しないで非表示
				saleObj.SetActive (false);
			} else {
				// Tabごとの基準商品からセールパーセント割り出し
				// 割引パーセント = (対象商品の個数*(基準商品のDiamond/対象商品のDiamond)-対象商品の個数)*100÷対象商品の個数
				int conversionSalePrice = (int)((((float)settingData.Diamond / (float)baseData.Diamond) * baseData.Amount));
				if (settingData.Amount == conversionSalePrice) {
					// 基準商品と金額計算しても差額ないなら非表示
					saleObj.SetActive (false);	
				} else {
					int spanPrice = (settingData.Amount - conversionSalePrice);
					int salePercent = (int)((100f * spanPrice) / conversionSalePrice);
					salePercentText.text = salePercent.ToString() + "％";
				}
			}
		}
	}
	
	public void OnClickAction()
	{
		if (clickCallBack != null) {
			clickCallBack (this);
		}
	}
			
	/// <summary>
	/// Every type other than "cash" gets the second name.
	/// </summary>
	public string GetItemName()
	{
		if( settingData.Type == "cash" )
		{
			return "コイン";
		}
		else
		{
			return "体力";
		}
	}
	
	public void SetOnClickCallBack ( GameCurrencyButtonClickCallBack callback )
	{
		clickCallBack = callback;
	}

	public void SetIconImage( Sprite img )
	{
		iconImage.sprite = img;
	}
}
