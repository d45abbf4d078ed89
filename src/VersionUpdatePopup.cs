/*
 * Shows a popup; on close it plays a sound and runs the caller's callback without hiding itself.
 */
using UnityEngine;

public class VersionUpdatePopup : PopupBase {

	System.Action
		_onClickClose = null;

	public void ShowPushDialog(System.Action onClickClose) {
		_onClickClose = onClickClose;

		ShowPopup (0.3f, null);

	}

	public void ClickClose(){
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if(_onClickClose!=null){
			_onClickClose ();
		}
	}

}
