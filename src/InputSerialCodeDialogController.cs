using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Option menu dialog where the player enters a serial code; the server gives the code's reward
/// into the gift box.
/// </summary>
public class InputSerialCodeDialogController : PopupBase
{
	[SerializeField]
	private InputField inputField;

	private Action _onClickClose;

	/// <summary>
	/// Opens with an empty field; onClickClose runs once the dialog has closed.
	/// </summary>
	public void Initialize(Action onClickClose)
	{
		_onClickClose = onClickClose;
		inputField.text = string.Empty;
		ShowPopup(0.3f);
	}

	public void OnClickOKButton()
	{
		string code = inputField.text.Trim();
		if (code.Length == 0)
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			HudController.GetInstance().ShowModalDialog("シリアルコード", "シリアルコードを入力してください", null, null, "はい");
			return;
		}

		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.PostSerialCode(code, () => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			// The reward arrives in the gift box, so its badge is refreshed.
			HudController.GetInstance().topHudController.UpdateNotice();
			HudController.GetInstance().ShowModalDialog("シリアルコード", "シリアルコードを受け付けました\nギフトボックスをご確認ください", null, null, "はい");
			Close();
		}, (KwServerResponse err) => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, (Exception e) => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	public void OnClickCloseButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		Close();
	}

	private void Close()
	{
		HidePopup(0.3f, () => {
			if (_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}
}
