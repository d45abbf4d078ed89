/*
 * Share prompt shown after a rank-up: ShowSNS stores both callbacks and opens the popup; OK and
 * close each play a sound, hide over 0.3 seconds, then run the share or cancel callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankUpSNSPopupController : PopupBase
{
	private System.Action _onClickShare;
	private System.Action _onClickCancel;

	public void ShowSNS(System.Action onClickShare, System.Action onClickCancel)
	{
		this._onClickShare = onClickShare;
		this._onClickCancel = onClickCancel;

		ShowPopup(0.3f, null);
	}

	public void OnClickOK()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		HidePopup(0.3f, () =>
		{
			_onClickShare();
		});
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");

		HidePopup(0.3f, () =>
		{
			_onClickCancel();
		});
	}

}
