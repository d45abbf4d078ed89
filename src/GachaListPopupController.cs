/*
 * Shows the gacha item list inside a popup and clears it when the popup closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GachaListPopupController : PopupBase
{
	[SerializeField]
	GachaListController gachaListCtrl;
	Action _onClickClose;
	public void ShowGachaList(List<GachaItemParam> lstItem, Action onClickClose)
	{
		_onClickClose = onClickClose;
		// The list is filled only after the 0.3-second show animation completes.
		ShowPopup(0.3f, ()=>{
			gachaListCtrl.SetListData(lstItem);
		});
	}

	#region Action
	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		// The list is reset before the caller's close callback runs.
		this.HidePopup (0.3f, ()=> {
			gachaListCtrl.ResetData();
			if (_onClickClose != null) {
				_onClickClose.Invoke ();
			}
		});
	}
	#endregion

}
