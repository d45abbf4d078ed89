/*
 * Opens a popup at once, while a coroutine downloads its background image from the image server
 * and assigns it when done. Closing hides the popup and then runs the caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PushDialogController : PopupBase
{
	[SerializeField]
	private RawImage bg;

	private Action _onClickClose;

	public void ShowPushDialog(Action onClickClose)
	{
		_onClickClose = onClickClose;
		StartCoroutine(LoadMainImage());
		ShowPopup(0.3f, null);
	}

	private IEnumerator LoadMainImage()
	{
		WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/directivetutorial/push_notification.jpg");
		yield return www;
		bg.texture = www.textureNonReadable;
		www.Dispose();
	}

	public void ClickClose()
	{
		HidePopup(0.3f, delegate
		{
			if (_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}
}
