/*
 * Adapts a list of friend relation models to the base ListController. InitData stores the data and
 * row callback, sets the element count and resets the scroll position. ReloadMyList swaps the
 * backing list. UpdateItemInfo binds each item by its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeedFriendListController : ListController
{
	private List<KwPlayerRelationDataModel> _lstData;
	private Action<int> _onSelectItem;

	public void InitData(List<KwPlayerRelationDataModel> lstData, Action<int> onSelectItem)
	{
		_lstData = lstData;
		_onSelectItem = onSelectItem;
		InitWithTotalElement (lstData.Count);
		ResetListScrollPostion ();
	}

	public void ReloadMyList(List<KwPlayerRelationDataModel> lstNewData)
	{
		// An empty list re-initialises the base with zero elements; a non-empty one only updates
		// the total before reloading.
		if (lstNewData.Count == 0) 
		{
			InitWithTotalElement (0);
		} 
		else 
		{
			UpdateTotalElement (lstNewData.Count);
		}
		// The backing list is swapped after the count change and before ReloadData, so items bound
		// during the reload read the new data.
		_lstData = lstNewData;
		ReloadData (false);
	}

	public override void InitWithTotalElement(int total)
	{
		base.InitWithTotalElement (total);
	}

	public override void UpdateItemInfo(int index, GameObject objItem)
	{
		base.UpdateItemInfo (index, objItem);
		// An index past the end of the current list leaves that item unbound.
		if (index < _lstData.Count) 
		{
			KwPlayerRelationDataModel data = _lstData [index];
			FeedFriendItemController item = objItem.GetComponent<FeedFriendItemController> ();
			item.gameObject.name = "FriendItem" + index;
			item.SetData(data, _onSelectItem);
		}
	}
}
