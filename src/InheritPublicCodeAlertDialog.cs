/*
 * Single-button alert with a settable title, text and button label. The close button just hides
 * it. The OK button hides it and then runs the optional callback, so any follow-up starts after
 * the alert is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InheritPublicCodeAlertDialog : PopupBase {
	private System.Action _onClickOK;

	[SerializeField]
	private Text txtTitle;

	[SerializeField]
	private Text txtContent;

	[SerializeField]
	private Text txtButton;

	public void Initialize(string title, string content, string btnTitle, System.Action onClickOK = null)
	{
		_onClickOK = onClickOK;
		txtTitle.text = title;
		txtContent.text = content;
		txtButton.text = btnTitle;
		ShowPopup (0.3f);
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		HidePopup (0.3f);
	}

	public void OnClickOK()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		HidePopup (0.3f, () => {
			if(_onClickOK != null)
			{
				_onClickOK();
			}
		});
	}
}
