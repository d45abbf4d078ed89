/*
 * Binds a help entry's sub entries to list rows, reusing the help row component. InitData stores
 * the data and callback and sizes the list to the data count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using pellaNo;

public class HelpSubListController : ListController
{
	private List<KwHelpSubData>	_lstData;
	private Action<int>			_onSelectItem;
	
	public void InitData(List<KwHelpSubData> lstData, Action<int> onSelectItem)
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
		
		// Rows past the data count are left as the base class set them. Bound rows are named
		// HelpSubData plus their index.
		if (index < _lstData.Count)
		{
			HelpListItemController l_objItem = objItem.GetComponent<HelpListItemController>();
			KwHelpSubData l_data		= _lstData [index];
			l_objItem.SetData (l_data.Id, l_data.Title, _onSelectItem);
			objItem.name = "HelpSubData" + index;
		}
	}
}
