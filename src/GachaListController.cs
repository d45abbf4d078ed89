/*
 * Shows gacha items three per row in a scrolling list and opens a single shared detail popup when
 * an item is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GachaListController : ListController
{
	private List<GachaItemParam> _lstItem;
	[SerializeField]
	private GameObject gachaDetailPopupPrefab;
	GachaItemDetailPopup gachaItemDetailCtrl = null;
	public void SetListData(List<GachaItemParam> lstItem)
	{
		_lstItem = new List<GachaItemParam>(lstItem);
		// Rows are rounded up, so 7 items give 7 / 3 = 2 plus one for the remainder, making 3
		// rows.
		int countElm = 3;
		int elements = _lstItem.Count / countElm;
		if (_lstItem.Count % countElm > 0)
			elements++;
		this.InitWithTotalElement(elements);
	}

	public override void UpdateItemInfo (int indexRow, GameObject objItem)
	{
		if (indexRow < _lstItem.Count) {
			var scrollGroupCtrl = objItem.GetComponent<GachaListGroupItemController> ();
			// The whole list is passed, and each group uses its own row index to find its three
			// items.
			scrollGroupCtrl.SetData (_lstItem, OnSelectItemAtIndex);
			objItem.name = "item";
		}
	}

	private void OnSelectItemAtIndex(UnityEngine.UI.Image img, GachaItemParam gachaData)
	{
		// An open popup is reused; the close callback destroys it and clears the field so the next
		// selection creates a new one.
		if (gachaItemDetailCtrl == null) {
			GameObject obj = HudController.GetInstance ().CreateObject (
				                 gachaDetailPopupPrefab, 
				                 HudController.GetInstance().popupParent, 
				                 Vector3.zero);
			gachaItemDetailCtrl = obj.GetComponent<GachaItemDetailPopup> ();
		}
		gachaItemDetailCtrl.ShowPopupWithData (img, gachaData, () =>{
			Destroy(gachaItemDetailCtrl.gameObject);
			gachaItemDetailCtrl = null;
		});
	}
}
