/*
 * Content-list button for one avatar item in character creation. It holds the ItemData it shows,
 * shows lock overlays for items not yet unlocked, and gives the id and id-based thumbnail name
 * used to load its image.
 */
using UnityEngine;


public class TopSceneCharacterMakerItemController : ItemCategoryContentButton
{
	public delegate void OnClickShopContentBuyBtnCallBack(object item);
	public ShopContentButtonController.OnClickShopContentBuyBtnCallBack buyBtnCallBack;

	private ItemData goods;

	public bool isSelected;

	[SerializeField]
	private GameObject lockObj;

	[SerializeField]
	private GameObject lockIcon;

	/// <summary>
	/// The base class's itemObj must be a non-null ItemData here; the lock object and icon both
	/// show exactly when isCMUnlock is false.
	/// </summary>
	public override void InitializeUI()
	{
		isSelected = false;
		goods = (ItemData)itemObj;
		lockObj.SetActive(!goods.isCMUnlock);
		lockIcon.SetActive(!goods.isCMUnlock);
	}

	public override void UpdateUI()
	{

	}

	/// <summary>
	/// Flips isSelected and applies it: false becomes true and the button is checked.
	/// </summary>
	public void SetSelectedState()
	{
		isSelected = !isSelected;
		UpdateChecked(isSelected);
	}

	public ItemData GetGoods()
	{
		return goods;
	}

	public void SetGoods(ItemData newGoods)
	{
		goods = newGoods;
	}

	public void SethopContentBuyBtnCallBack(ShopContentButtonController.OnClickShopContentBuyBtnCallBack newBuyBtnCallBack)
	{
		buyBtnCallBack = newBuyBtnCallBack;
	}

	public override string GetImageFolder()
	{
		return AssetPath.GetItemThumbFolder("avatar");
	}
	/// <summary>
	/// Null goods give id 0 and an empty image name; otherwise ID 15 gives id 15 and image "15" in
	/// the avatar thumbnail folder.
	/// </summary>
	public override int GetDataId()
	{
		if (goods == null)
		{
			return 0;
		}

		return goods.ID;
	}
	public override string GetImageName()
	{
		if (goods == null)
		{
			return string.Empty;
		}

		return goods.ID.ToString();
	}
}
