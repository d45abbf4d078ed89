/*
 * Asks the player about push alerts: Initialize starts downloading a preview image and shows the
 * popup, and each button plays a sound, passes true or false to TogglePushAlert and hides the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PushNotificationAccessDialogController : PopupBase {

	private System.Action
		_onClickOK = null;

 	public RawImage raw;

	//--------------------------------------------------

	public void Initialize(System.Action onClickOK = null)
	{
		_onClickOK = onClickOK;

		StartCoroutine (DownloadImage ());
		ShowPopup (0.3f, null);
	}

	IEnumerator DownloadImage()
	{
		var www = new WWW (KwServerRequest.ImageServerUrl + "/s/misc/push_notice_ss.jpg");
		yield return www;
		raw.texture = www.textureNonReadable;
		www.Dispose ();
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		KwConfigManager.GetInstance ().TogglePushAlert (false);
		HidePopup (0.3f, null);
	}

	public void OnClickOK()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		KwConfigManager.GetInstance ().TogglePushAlert (true);
		// The OK callback runs only after the hide animation completes; Close never calls it.
		HidePopup (0.3f, () =>
		{
			if (_onClickOK != null)
			{
				_onClickOK ();
			}
		});

	}

}
