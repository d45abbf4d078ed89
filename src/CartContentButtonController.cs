/*
 * Displays one cart item's thumbnail: Initialize stores the item and loads its PNG thumbnail
 * asynchronously into the image, keeping the texture so OnDestroy can destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo.Manager;
using pellaNo;

public class CartContentButtonController : MonoBehaviour
{

	[SerializeField]
	Image image;

	KwShopItemData shopItem;

	Texture2D cachedTexture;

	public void Initialize(KwShopItemData newShopItem)
	{
		shopItem = newShopItem;
		gtFileManager.LoadExternalTexture(AssetPath.GetItemThumbFolder(shopItem.Type), shopItem.ItemId.ToString(), (Texture2D obj) => {
			image.sprite = AppUtility.CreateSpriteByTexture2D(obj);
			cachedTexture = obj;
		}, null, ".png");
	}

	void OnDestroy()
	{
		if (cachedTexture != null)
		{
			Destroy(cachedTexture);
		}
	}
}
