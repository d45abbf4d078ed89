using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal dialog that asks for the birth year and month (age check before buying diamonds). The
/// entered values stay readable after the dialog closes, for the OK callback to check and send.
/// </summary>
public class InputUserBirthdayModalDialogController : ModalDialogController
{
	[SerializeField]
	private InputField yearInputField;

	[SerializeField]
	private InputField monthInputField;

	public string InputBirthYear
	{
		get { return yearInputField.text.Trim(); }
	}

	public string InputBirthMonth
	{
		get { return monthInputField.text.Trim(); }
	}

	/// <summary>
	/// Without a cancel callback only the OK button is offered.
	/// </summary>
	public void SetupBirthdayDialog(ButtonClicked okBtnCallback, ButtonClicked cancelBtnCallback, object btnCallbackData)
	{
		ModalDialogButtonType type = cancelBtnCallback == null ? ModalDialogButtonType.OK : ModalDialogButtonType.OKCancel;
		SetupDialog("生年月日の入力", "生年月日を入力してください\n(例：1980 07)", "OK", okBtnCallback, btnCallbackData, type, "キャンセル", cancelBtnCallback);
	}
}
