/*
 * Binds help master data to the rows of a reusable list. InitData stores the data and the
 * selection callback, then sizes the list to the item count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using pellaNo;

public class HelpListController : ListController
{
	private List<KwHelpData>	_lstData;
	private Action<int>			_onSelectItem;

	public void InitData(List<KwHelpData> lstData, Action<int> onSelectItem)
	{
		_lstData 		= lstData;
		_onSelectItem	= onSelectItem;

		InitWithTotalElement(lstData.Count);
	}

	public override void InitWithTotalElement (int total)
	{
		base.InitWithTotalElement (total);
	}

	public override void UpdateItemInfo (int index, GameObject objItem)
	{
		base.UpdateItemInfo (index, objItem);

		// Rows at or past the data count keep whatever the base class set. Bound rows are renamed
		// HelpData plus their index.
		if (index < _lstData.Count) 
		{
			HelpListItemController l_objItem = objItem.GetComponent<HelpListItemController>();
			KwHelpData l_data		= _lstData [index];
			l_objItem.SetData (l_data.Id, l_data.Title, _onSelectItem);
			objItem.name = "HelpData" + index;
		}
	}
}
