/*
 * One row in either help list. SetData stores an id, a title and a callback; a click passes the
 * stored id to the callback and does nothing if none was set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

public class HelpListItemController : ListItemController
{
	[SerializeField]
	private Text _txtContent;
	
	private System.Action<int> _onClickItem;
	private int _dataId;
	
	public void SetData(int dataId, string title, System.Action<int> onClickItem)
	{
		_dataId = dataId;
		_txtContent.text = title;
		_onClickItem	= onClickItem;
	}
	
	public void OnClickButton()
	{
		if(_onClickItem != null)
		{
			_onClickItem(_dataId);
		}
	}
}
