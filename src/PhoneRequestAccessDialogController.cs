/*
 * Popup that asks for photo access. Start downloads an explanatory image from the image server
 * into the RawImage, and Initialize stores a close action and shows the popup. OK and Cancel each
 * give HidePopup a 0.3 second completion action. That action runs the matching callback, when one
 * is set, and then CloseMenu, which invokes the close action passed to Initialize.
 */
using System;
using System.Collections;
using Sollevik;
using Sollevik.Debugging;
using UnityEngine;
using UnityEngine.UI;

public class PhoneRequestAccessDialogController : PopupBase {

	public delegate void PhoneRequestAccessDialogControllerCallback();

	public Image blackBG;
	
	public RawImage raw;
	
	private PhoneRequestAccessDialogControllerCallback onClickOKCallback;
	
	private PhoneRequestAccessDialogControllerCallback onClickCancelCallback;

	System.Action _onClickClose;
	
	IEnumerator Start()
	{
		var www = new WWW(KwServerRequest.ImageServerUrl + "/s/misc/photo_access_ss.jpg");
		yield return www;
		
		// The texture is non-readable, so it cannot be read back with GetPixels; the WWW is
		// disposed once the texture is assigned.
		raw.texture = www.textureNonReadable;
		www.Dispose();
	}

	public void SetClickOKCallback(PhoneRequestAccessDialogControllerCallback callback)
	{
		onClickOKCallback = callback;
	}

	public void SetClickCancelCallback(PhoneRequestAccessDialogControllerCallback callback)
	{
		onClickCancelCallback = callback;
	}
	

	public void OnClickOK() 
	{
		HidePopup(0.3f, () => {
			
			if (onClickOKCallback != null) {
				onClickOKCallback();
			}
			
			CloseMenu ();
		});
	}

	public void OnClickCancel() 
	{
		HidePopup(0.3f, () => {
			if (onClickCancelCallback != null) {
				onClickCancelCallback();
			}
			
			CloseMenu ();
		});
	}
	
	public void SetMenuVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void Initialize(System.Action onClickClose = null)
	{
		_onClickClose = onClickClose;
		
		ShowPopup (0.3f);
	}

	public void CloseMenu()
	{
		if (_onClickClose != null) {
			_onClickClose ();
		}
	}
}
