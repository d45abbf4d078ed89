/*
 * HUD for a two-tab currency shop, with "cash" items on one tab and every other type on the other.
 * ShowShop builds buttons for both types from master data, starts the show animation and switches
 * to the requested tab. Each button is parented to a slot in cashObjArray or energyObjArray and
 * takes the sprite at the same index. Clicking a button fills and opens buyConfirmMessage. The
 * first entry of each type is the base for every sale percentage on that tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Beltelio;

public class GameCurrencyShopHudController : HudControllerBase
{
	[SerializeField]
	private GameCurrencyButton gameCurrencyButton;

    [SerializeField] private Sprite[] cashSpriteArray;
    [SerializeField] private Sprite[] energySpriteArray;

	public GameObject[] cashObjArray;
	public GameObject[] energyObjArray;
	public GameObject[] tabArray;

	public GameObject cashContent;
	public GameObject energyContent;

	private string nowItemType;
	
	public BuyConfirmMessage buyConfirmMessage;
	
	public void ShowShop(string itemType)
	{
		InitializeStarShop();
		StartShowAnimation(0.5f);
		SwitchShowShop(itemType);
	}

	public void OnClickTab(string itemType)
	{
		// Clicking the tab already shown does nothing, and plays no sound.
		if (nowItemType != itemType) {
			KwAudioManager.GetInstance ().PlayAudioByName ("selection");
			SwitchShowShop (itemType);
		}
	}

	/// <summary>
	/// Any value other than "cash" shows the energy content. tabArray needs at least two entries:
	/// index 0 is the cash tab and index 1 is the other tab.
	/// </summary>
	public void SwitchShowShop(string itemType)
	{
		nowItemType = itemType;
		if (nowItemType == "cash") {
			cashContent.gameObject.SetActive (true);
			energyContent.gameObject.SetActive (false);
			SetTabFcousSetting (true,tabArray [0]);
			SetTabFcousSetting (false,tabArray [1]);
		} else {
			cashContent.gameObject.SetActive (false);
			energyContent.gameObject.SetActive (true);
			SetTabFcousSetting (false,tabArray [0]);
			SetTabFcousSetting (true,tabArray [1]);
		}
	}

	/// <summary>
	/// Expects the tab to have an Image, a Button and a first child with a Text. A focused tab
	/// takes the button's pressed sprite, and an unfocused one takes the disabled sprite and grey
	/// text.
	/// </summary>
	private void SetTabFcousSetting( bool isFocus , GameObject tab)
	{
		if(tab == null){
			return;
		}

		if(isFocus){
			tab.GetComponent<Image>().
					sprite = tab.GetComponent<Button>().spriteState.pressedSprite;
							
			tab.gameObject.transform.GetChild(0).GetComponent<Text>().
					color = new Color(0.49f,0.8f,0.76f);
		} else {
			tab.GetComponent<Image>().
					sprite = tab.GetComponent<Button>().spriteState.disabledSprite;
			
			tab.gameObject.transform.GetChild(0).GetComponent<Text>().
					color = new Color(0.65f,0.65f,0.65f);
		}
	}

	public void InitializeStarShop()
	{
		InitializeData();
	}
	
	private void InitializeData()
	{
		InitializeShop("cash");
		InitializeShop("energy");
	}
	
	private GameObject[] GetObjArray(string itemType)
	{
		if(itemType == "cash")
		{
			return cashObjArray;
		}
		else
		{
			return energyObjArray;
		}
	}

    private Sprite[] GetSpriteArray( string amountType ) {
        if ( amountType == "cash" ) {
            return cashSpriteArray;
        }
        else {
            return energySpriteArray;
        }
    }

	
	/// <summary>
	/// Slots and sprites are taken by the dictionary's enumeration order, so both arrays need at
	/// least as many entries as the data. Index 0 is stored as the base before its own SetSaleData
	/// call, so the base button is compared with itself and its marker hides.
	/// </summary>
	private void InitializeShop(string itemType)
	{
		Dictionary<int, KwShopItemData> datas = KwMasterData.GetLstShopData(itemType);
		GameObject[] objArray = GetObjArray(itemType);
		Sprite[] spriteArray = GetSpriteArray(itemType);

		KwShopItemData data;
		GameCurrencyButton button;
		KwShopItemData baseSaleData = null;
		var index = 0;
		foreach (var pair in datas)
		{
			// Finding an occupied slot ends the whole method, so a repeat ShowShop builds no
			// duplicate buttons and touches no later entries.
			if(objArray[index].transform.childCount > 0){
				return;
			}
	  		data = pair.Value;
			button = Instantiate(gameCurrencyButton) as GameCurrencyButton;
			button.transform.SetParent(objArray[index].transform);
			button.transform.localScale = Vector3.one;
			// Reset to zero so the button sits on its slot's anchor.
			button.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0, 0); // 座標初期化
            button.Initialize( data );
            button.SetIconImage( spriteArray[ index ] );
			button.SetOnClickCallBack(OnClickButtonCallBack);
			if(index == 0){
				baseSaleData = data;
			}
			if(baseSaleData != null){
				button.SetSaleData(baseSaleData);
			}
			index++;
		}
	}

	// button : prefabのボタンが押された場合のコールバック
	public void OnClickButtonCallBack( GameCurrencyButton button )
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		KwShopItemData settingData = button.GetSettingData();
		// The confirm dialog receives both the item data and the button's current icon sprite.
		buyConfirmMessage.Initialize(settingData, button.GetIconSprite());
		buyConfirmMessage.gameObject.SetActive(true);
	}
	
	public void OnClickCloseButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// No completion callback is passed to the hide animation.
		HudHideAnimation(0.5f, null);
	}
}
