/*
 * Popup that shows one help entry's title and text. Closing plays a sound and hides it without a
 * callback, leaving the object in place for its creator to reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo;


public class HelpDetailController : PopupBase
{
	[SerializeField]
	private Text				_txtTitle;

	[SerializeField]
	private Text				_txtContent;

	public void Initialize(string title, string content)
	{
		_txtTitle.text = title;
		_txtContent.text = content;
		ShowPopup(0.3f, null);
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		HidePopup(0.3f, null);
	}
}
