/*
 * Extends the modal dialog with cash and diamond counts and a third button. Its height override
 * does nothing, so the prefab sets the height. Its button layout handles OK, OKCancel and
 * OKCancelOther but has no Loading case.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo.UI;

public class MoneyThreeSelectModalDialogController : ModalDialogController
{
	[SerializeField]
	private Text cashNumberText;

	[SerializeField]
	private Text diamondNumberText;

	private ButtonClicked thirdBtnCallback;

	[SerializeField]
	private gtButton thirdButton;

	[SerializeField]
	private Text thirdButtonText;

	public void SetCoinNumber(int cashNumber, int diamondNumber)
	{
		this.cashNumberText.text = cashNumber.ToString();
		this.diamondNumberText.text = diamondNumber.ToString();
	}

	/// <summary>
	/// SetupDialog does not touch the third button, so this is set separately. Its callback gets
	/// the same data as the OK and Cancel callbacks.
	/// </summary>
	public void SetThirdButton(ButtonClicked _thirdBtnCallback, string _thirdButtonText)
	{
		this.thirdBtnCallback = _thirdBtnCallback;
		this.thirdButtonText.text = _thirdButtonText;
	}

	public void OnClickThirdButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if (this.thirdBtnCallback != null)
		{
			this.thirdBtnCallback(this.buttonCallbackData);
		}
		this.HideDialog();
	}

	public override void SetMenuHeightByMainText()
	{
	}

	public override void SetMenuButtonType()
	{
		RectTransform okButtonRect = this.okButton.GetComponent<RectTransform>();
		RectTransform cancelButtonRect = this.cancelButton.GetComponent<RectTransform>();
		Vector2 anchoredPosition = okButtonRect.anchoredPosition;
		switch (this.buttonType)
		{
		case ModalDialogButtonType.OK:
			this.cancelButton.gameObject.SetActive(false);
			this.thirdButton.gameObject.SetActive(false);
			// This override never changes the OK button's active state, only its position.
			okButtonRect.anchoredPosition = new Vector2(0f, anchoredPosition.y);
			break;
		case ModalDialogButtonType.OKCancel:
			this.cancelButton.gameObject.SetActive(true);
			this.thirdButton.gameObject.SetActive(false);
			okButtonRect.anchoredPosition = new Vector2(100f, anchoredPosition.y);
			cancelButtonRect.anchoredPosition = new Vector2(-100f, anchoredPosition.y);
			break;
		case ModalDialogButtonType.OKCancelOther:
			this.cancelButton.gameObject.SetActive(true);
			this.thirdButton.gameObject.SetActive(true);
			// With three buttons, OK sits at x = 210 and Cancel at 0. The third button keeps its
			// prefab position.
			okButtonRect.anchoredPosition = new Vector2(210f, anchoredPosition.y);
			cancelButtonRect.anchoredPosition = new Vector2(0f, anchoredPosition.y);
			break;
		}
	}
}
