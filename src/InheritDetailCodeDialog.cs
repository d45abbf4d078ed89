/*
 * Shows a popup with a data-transfer code and password, closes it with an optional callback that
 * runs after the hide animation, and can prefill a mail composer with both values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InheritDetailCodeDialog : PopupBase
{
	private Action _onClickClose;

	[SerializeField]
	private Text txtCode;

	[SerializeField]
	private Text txtPass;

	public void Initialize(string code, string pass, Action onClickClose = null)
	{
		this.txtCode.text = code;
		this.txtPass.text = pass;
		this._onClickClose = onClickClose;
		base.ShowPopup(0.3f, null);
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		// The close callback runs only after the 0.3-second hide animation finishes.
		base.HidePopup(0.3f, delegate
		{
			if (this._onClickClose != null)
			{
				this._onClickClose();
			}
		});
	}

	public void OnClickSaveCodeToMail()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// The subject is escaped here; ComposeMail escapes only the body.
		string toMailName = Uri.EscapeDataString("データ引き継ぎ");
		// The body is read back from the displayed Text fields, so it holds whatever Initialize
		// last put there. The recipient argument is empty.
		string body = "・引き継ぎコード：" + this.txtCode.text + "\n・パスワード：" + this.txtPass.text;
		HudController.GetInstance().ComposeMail(toMailName, string.Empty, body);
	}
}
