using System;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

/// <summary>
/// Dialog where the player enters the player name; the name is saved on the server and used in
/// the chats. The first naming, asked for by the story, cannot be cancelled.
/// </summary>
public class InputUserNameDialogController : PopupBase
{
	[SerializeField]
	private InputField inputField;

	[SerializeField]
	private Text errorMessage;

	[SerializeField]
	private GameObject cancelButton;

	private Action<string> _onSuccess;
	private Action _onCancel;

	public void Show(bool isFirstTime, Action<string> onSuccess, Action onCancel)
	{
		_onSuccess = onSuccess;
		_onCancel = onCancel;
		// The dialog is switched on only while it is open.
		gameObject.SetActive(true);
		inputField.text = isFirstTime ? string.Empty : KwGameManager.GetInstance().PlayerInfo.Name;
		errorMessage.text = string.Empty;
		cancelButton.SetActive(!isFirstTime);
		ShowPopup(0.3f);
	}

	public void OnClickOKButton()
	{
		string name = inputField.text.Trim();
		if (name.Length == 0)
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			errorMessage.text = "名前を入力してください";
			return;
		}

		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		errorMessage.text = string.Empty;
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.SetPlayerName(name, () => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			KwGameManager.GetInstance().PlayerInfo.Name = name;
			// The chats show the player's name through this variable.
			gtVariableTable.SetString("player_guygirl", name);
			HidePopup(0.3f, () => {
				gameObject.SetActive(false);
				if (_onSuccess != null)
				{
					_onSuccess(name);
				}
			});
		}, (KwServerResponse err) => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, (Exception e) => {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	public void OnClickCancelButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		HidePopup(0.3f, () => {
			gameObject.SetActive(false);
			if (_onCancel != null)
			{
				_onCancel();
			}
		});
	}
}
