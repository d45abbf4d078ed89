/*
 * Account transfer dialog with two flows. Issuing a code validates a password, asks for
 * confirmation in an alert, calls the inherit-code service behind a loading overlay, and shows the
 * code and password in a detail dialog. Changing device validates the password and authorizes with
 * code and password; on success it clears local prefs, flags a save reset, syncs, fades out and
 * quits. One alert and one detail dialog are created lazily under the popup HUD root and reused,
 * and closing this dialog destroys both.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Sollevik;
using pellaNo;

public class InheritDialogController : PopupBase {
	private System.Action _onClickClose;

	[SerializeField]
	private InputField _inputGenCodePass;

	[SerializeField]
	private InputField _inputChangeDeviceCode;

	[SerializeField]
	private InputField _inputChangeDevicePass;

	[SerializeField]
	private GameObject alertPrefab;

	[SerializeField]
	private GameObject detailPrefab;

	private InheritPublicCodeAlertDialog alertDialog;
	private InheritDetailCodeDialog detailDialog;

	/// <summary>
	/// Fetched in Start, so the code-issuing flow needs Start to have run first.
	/// </summary>
	private IInheritCodeService service;

	private void Start ()
	{
		service = Service.GetService<IInheritCodeService>();
	}

	public void Initialize(System.Action onClickClose = null)
	{
		_onClickClose = onClickClose;
		ShowPopup (0.3f);
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		HidePopup(0.3f, () => {
			if (alertDialog != null) {
				Destroy(alertDialog.gameObject);
				alertDialog = null;
			}
			if (detailDialog != null) {
				Destroy(detailDialog.gameObject);
				detailDialog = null;
			}
			if(_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}

	public void OnClickGenCodeByPassword()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		// show alert dialog
		string password = _inputGenCodePass.text;
		bool isValid = true;
		string content = string.Empty;
		string title = string.Empty;
		string btnTitle = "閉じる";
		// Passwords must be 6 to 12 characters and pass IsAlphaNumeric. For example, "abc12" fails
		// on length, while "abc123" passes if it is alphanumeric.
		if (password.Length < 6 || password.Length > 12 || !HudController.GetInstance().IsAlphaNumeric(password)) {
			isValid = false;
			content = "パスワードは半角６〜１２文字にて\n設定して下さい";
		}
		if (!isValid) {
			title = "エラー";
			btnTitle = "閉じる";
			ShowAlertDialog(title, content, btnTitle);
			return;
		}
		else {
			title = "コード発行";
			content = "引継ぎコードを発行します。AndroidとiPhone(iPad)間の<color=#FF7D7D>ダイヤの引き継ぎ</color>はできないので注意してください。";
			btnTitle = "コードを発行";
			// The service call happens only from the confirmation alert's OK button, which runs
			// after that alert has hidden.
			ShowAlertDialog(title, content, btnTitle, () => {
				HudController.GetInstance().LoadingObj.SetActive(true);
				service.CreateWithPassword(password, inheritCode => {
						HudController.GetInstance().LoadingObj.SetActive(false);
						ShowDetail(inheritCode.Code, password);
				}, error => {
						HudController.GetInstance().LoadingObj.SetActive(false);
						title = "エラー";
						content = error.Message;
						btnTitle = "閉じる";
						ShowAlertDialog(title, content, btnTitle);
				});
			});
		}
	}

	public void ShowAlertDialog(string title, string content, string btnTitle, System.Action onClickOk = null)
	{
		if (alertDialog == null) {
			// The alert is parented to the popup HUD root rather than to this dialog. It is
			// reused, so later messages re-initialize the same object.
			GameObject alertObject = HudController.GetInstance().CreateObject(alertPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			alertDialog = alertObject.GetComponent<InheritPublicCodeAlertDialog>();
		}
		alertDialog.Initialize(title, content, btnTitle, onClickOk);
	}

	private void ShowDetail(string code, string pass)
	{
		if (detailDialog == null) {
			GameObject detailObject = HudController.GetInstance().CreateObject(detailPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			detailDialog = detailObject.GetComponent<InheritDetailCodeDialog>();
		}
		// The detail dialog is destroyed through this callback, so the next code issue builds a
		// new one.
		detailDialog.Initialize(code, pass, () => {
			Destroy(detailDialog.gameObject);
			detailDialog = null;
		});
	}

	public void OnClickChangeDevice()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		string content = string.Empty;
		string title = string.Empty;
		string btnTitle = string.Empty;
		bool isValid = true;

		string code = _inputChangeDeviceCode.text;
		string pass = _inputChangeDevicePass.text;

		if (pass.Length < 6 || pass.Length > 12 || !HudController.GetInstance().IsAlphaNumeric(pass)) {
			isValid = false;
			content = "パスワードは半角６〜１２文字にて\n設定して下さい";
		}
		if (!isValid) {
			title = "エラー";
			btnTitle = "閉じる";
			ShowAlertDialog(title, content, btnTitle);
			return;
		}
		// This local service shadows the inherit-code field and is fetched fresh on each call.
		var service = Service.GetService<IAuthorizationService>();
		var locale = "ja";
		service.AuthorizeWithCode(code, pass, locale, session => {
				title = "引き継ぎ完了";
				content = "データ引き継ぎが成功しました！\n再起動してください";
				btnTitle = "終了";
				ShowAlertDialog(title, content, btnTitle, () => {
					PlayerPrefs.DeleteAll ();
					// Prefs are wiped and the reset flag is set before syncing. The app quits only
					// after the sync and a 0.5 second fade.
					gtVariableTable.SetValue ("SaveDataReset", 1);
					KwSystemManager.Instance.SyncSaveData (() => {
						KwGameManager.Instance.FadeOutScreen (0.5f, l_tEvent => {
							Application.Quit ();
						});
					});
				});
		}, () => {}, error => {
				// Every authorization error shows the same fixed message; the error's own text is
				// not shown.
				title = "エラー";
				content = "入力された引き継ぎコードとパスワードの組み合わせが正しくありません";
				btnTitle = "閉じる";
				ShowAlertDialog(title, content, btnTitle);
		});
	}
}
