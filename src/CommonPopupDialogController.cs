/*
 * Generic two-button dialog. ShowPopupWithData stores the OK and cancel callbacks, fills the title
 * and body, and shows the popup. Each button hides the popup over 0.3 seconds and then runs its
 * stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonPopupDialogController : PopupBase {

	[SerializeField]
	private Text		_lblTitle;

	[SerializeField]
	private Text		_lblContent;

	private	Action		_onClickOk;

	private Action		_onClickCancel;
	
	public void ShowPopupWithData(string title, string content, Action onOK, Action onCancel)
	{
		_onClickOk = onOK;
		_onClickCancel = onCancel;
		_lblTitle.text = title;
		_lblContent.text = content;
		ShowPopup(0.3f, null);
	}
	public void OnClickOK()
	{
		HidePopup(0.3f, () => {
			_onClickOk();
		});
	}

	public void OnClickCancel()
	{
		HidePopup(0.3f, () => {
			_onClickCancel();
		});
	}
}
