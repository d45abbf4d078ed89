/*
 * Shows a modal dialog that pops in and out by scaling its parent object. A caller fills it with
 * SetupDialog or SetupLoadingDialog and then calls ShowDialog. Setup writes the texts and
 * callbacks, then resizes the title background, sets the dialog height, arranges buttons for the
 * button type and adapts button sizes. Clicking OK or Cancel runs the matching callback with the
 * shared callback data before the hide animation starts.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo.UI;

public class ModalDialogController : MonoBehaviour
{
	public GameObject parentObject;
	public Text titleText;
	public Image titleBG;
	public Text mainText;
	public gtButton okButton;
	public Text okButtonText;
	public gtButton cancelButton;
	public Text cancelButtonText;
	public Image touchGuard;

	protected ModalDialogButtonType buttonType;

	protected ButtonClicked okButtonCallback;
	protected ButtonClicked cancelButtonCallback;
	/// <summary>
	/// Passed to whichever button callback runs; the buttons share this one value.
	/// </summary>
	protected object buttonCallbackData;

	[SerializeField]
	private GameObject loadingIcon;

	public delegate void ButtonClicked(object data);

	private Vector3 defaultScale;

	private void Awake()
	{
		// Remembers the authored scale as the target for ShowDialog, then collapses and
		// deactivates the dialog so it starts hidden with the touch guard off.
		this.defaultScale = this.parentObject.transform.localScale;
		this.parentObject.transform.localScale = Vector3.zero;
		this.parentObject.transform.localPosition = Vector3.zero;
		this.touchGuard.enabled = false;
		this.parentObject.SetActive(false);
	}

	public void SetupDialog(string title, string main, string okBtnText, ButtonClicked okBtnCallback, object btnCallbackData, ModalDialogButtonType msgButtonType, string cancelBtnText, ButtonClicked cancelBtnCallback = null) {
		this.titleText.text = title;
		this.mainText.text = main;

		this.okButtonText.text = okBtnText;
		this.okButtonCallback = okBtnCallback;
		this.buttonCallbackData = btnCallbackData;

		this.cancelButtonText.text = cancelBtnText;
		this.cancelButtonCallback = cancelBtnCallback;

		this.buttonType = msgButtonType;

		// The height and button-layout steps are virtual, so subclasses can replace them while
		// this order stays.
		this.SetTitleBGByTitleText();
		this.SetMenuHeightByMainText();
		this.SetMenuButtonType();

		this.SetButtonSizeByText();
	}

	public void SetupLoadingDialog(string title, string main)
	{
		this.titleText.text = title;
		this.mainText.text = main;
		// Loading mode hides both buttons and shows the loading icon. The stored callbacks are
		// left as they were.
		this.buttonType = ModalDialogButtonType.Loading;

		this.SetTitleBGByTitleText();
		this.SetMenuHeightByMainText();
		this.SetMenuButtonType();

		this.SetButtonSizeByText();
	}

	public virtual void SetMenuHeightByMainText()
	{
		// Counts 36-unit lines in the main text's preferred height, truncated; e.g. 110 gives 3
		// lines and a height of 470 + 108 = 578.
		int lineCount = (int)(this.mainText.preferredHeight / 36f);
		if (lineCount < 0)
		{
			lineCount = 1;
		}
		RectTransform dialogRect = base.GetComponent<RectTransform>();
		dialogRect.sizeDelta = new Vector2(dialogRect.sizeDelta.x, (float)(470 + 36 * lineCount));
	}

	public void SetButtonSizeByText()
	{
		ButtonSizeAdapter buttonSizeAdapter = this.okButton.gameObject.GetComponent<ButtonSizeAdapter>();
		if (buttonSizeAdapter != null)
		{
			buttonSizeAdapter.SizeAapter();
		}
		buttonSizeAdapter = this.cancelButton.gameObject.GetComponent<ButtonSizeAdapter>();
		if (buttonSizeAdapter != null)
		{
			buttonSizeAdapter.SizeAapter();
		}
	}

	public void SetTitleBGByTitleText()
	{
		RectTransform titleBGRect = this.titleBG.GetComponent<RectTransform>();
		// The title background width follows the title text, plus 50 units of padding.
		titleBGRect.sizeDelta = new Vector2(this.titleText.preferredWidth + 50f, titleBGRect.sizeDelta.y);
	}

	public virtual void SetMenuButtonType()
	{
		RectTransform okButtonRect = this.okButton.GetComponent<RectTransform>();
		Vector2 anchoredPosition = okButtonRect.anchoredPosition;
		switch (this.buttonType)
		{
		case ModalDialogButtonType.OK:
			this.okButton.gameObject.SetActive(true);
			this.cancelButton.gameObject.SetActive(false);
			if (this.loadingIcon != null)
			{
				this.loadingIcon.SetActive(false);
			}
			// A lone OK button is centered at x = 0; with Cancel it moves to x = 100.
			okButtonRect.anchoredPosition = new Vector2(0f, anchoredPosition.y);
			break;
		case ModalDialogButtonType.OKCancel:
			this.okButton.gameObject.SetActive(true);
			this.cancelButton.gameObject.SetActive(true);
			if (this.loadingIcon != null)
			{
				this.loadingIcon.SetActive(false);
			}
			okButtonRect.anchoredPosition = new Vector2(100f, anchoredPosition.y);
			break;
		case ModalDialogButtonType.Loading:
			this.okButton.gameObject.SetActive(false);
			this.cancelButton.gameObject.SetActive(false);
			if (this.loadingIcon != null)
			{
				this.loadingIcon.SetActive(true);
			}
			okButtonRect.anchoredPosition = new Vector2(100f, anchoredPosition.y);
			if (this.loadingIcon != null)
			{
				// Spins the loading icon a full turn in a linear, endless loop.
				iTween.RotateAdd(this.loadingIcon, iTween.Hash("islocal", true, "z", 360f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			}
			break;
		}
	}

	public virtual void OnClickOKButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if (this.okButtonCallback != null)
		{
			// The callback runs while the dialog is still active, before the hide animation
			// begins.
			this.okButtonCallback(this.buttonCallbackData);
		}
		this.HideDialog();
	}

	public void OnClickCancelButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		if (this.cancelButtonCallback != null)
		{
			this.cancelButtonCallback(this.buttonCallbackData);
		}
		this.HideDialog();
	}

	public void ShowDialog()
	{
		this.touchGuard.enabled = true;
		this.parentObject.SetActive(true);
		iTween.ScaleTo(this.parentObject, iTween.Hash("islocal", true, "scale", this.defaultScale, "time", 0.3f));
	}

	public void HideDialog()
	{
		// iTween calls DidHideDialog by name when scaling reaches zero, so renaming it stops the
		// dialog from being deactivated.
		iTween.ScaleTo(this.parentObject, iTween.Hash("islocal", true, "scale", Vector3.zero, "time", 0.3f, "oncompletetarget", this.gameObject, "oncomplete", "DidHideDialog"));
	}

	private void DidHideDialog()
	{
		this.touchGuard.enabled = false;
		this.parentObject.SetActive(false);
	}
}
