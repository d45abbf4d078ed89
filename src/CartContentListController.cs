/*
 * Rebuilds a list of cart buttons from an order list: InitalizeContent clears the existing
 * children, then creates one button per ordered item id and initializes it with that item's shop
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

public class CartContentListController : MonoBehaviour
{
	public CartContentButtonController buttonPrefab;

	public void Initialize()
	{

	}

	void Start()
	{

	}

	public void InitalizeContent(ShopOrderList orderList)
	{
		// GetComponentsInChildren also returns this object's own Transform, which is skipped so
		// only the contents are destroyed.
		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			if (transform == child)
			{
				continue;
			}
			Destroy(child.gameObject);
		}
		GenerateContent(orderList);
	}

	void Update()
	{

	}

	void GenerateContent(ShopOrderList orderList)
	{
		CartContentButtonController buttonController;
		KwShopItemData itemData;

		List<int> itemList = orderList.GetItemOrderList();

		foreach (var itemId in itemList)
		{
			buttonController = Instantiate<CartContentButtonController>(buttonPrefab);
			buttonController.name = itemId.ToString();
			buttonController.transform.SetParent(transform);
			buttonController.transform.localScale = Vector3.one;

			// Every item is looked up with the order list's single item type.
			itemData = KwMasterData.GetShopDataById(orderList.GetItemType(), itemId);

			buttonController.Initialize(itemData);
		}
	}
}
