/*
 * Edits a greeting message in a dialog that slides down from above the screen and sends the text
 * to the user data service. Awake hooks input validation and the character counter and records the
 * resting position. Start parks the panel one screen height above that position, and
 * StartShowAnimation refills the field from originText and slides the panel back. OK sends the
 * text and, on every outcome, closes through OnClickCloseButton, so CloseMenuComplete writes
 * originText back into the field after the hide delay and unsent edits are discarded.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Sollevik;
using System.Collections.Generic;

public class GreetingDialogController : MonoBehaviour
{
	public GameObject baseObject;
	
	public InputField inputField;

	public Text errorMessage;

	public Text _txtCountTextInput;

	public string originText;
	
	private Vector3 defaultLocalPosition = Vector3.zero;
	
	private bool backupToText = false;
	
	
	void Awake()
	{
		inputField.onValidateInput += ValidateInput;
		inputField.onValueChange.AddListener(OnInputSomething);
		// Must be recorded here, before Start moves the panel off-screen, because both animations
		// measure from this position.
		defaultLocalPosition = baseObject.transform.localPosition;
	}
	
	void Start()
	{
		// Offsetting by Screen.height keeps the panel just above the visible area until
		// StartShowAnimation runs.
		baseObject.transform.localPosition = defaultLocalPosition + Vector3.up*Screen.height;
		OnInputSomething(inputField.text);
	}
	
	public string GetOriginText()
	{
		return originText;
	}

	public void SetOriginText(string text)
	{
		originText = text;
	}

	public void StartShowAnimation(float time = 0.5f)
	{
		inputField.text = originText;
		errorMessage.gameObject.SetActive(false);
		
		baseObject.transform.localPosition = defaultLocalPosition + Vector3.up*Screen.height;
		baseObject.transform.rotation = Quaternion.identity;
		
		// ignoretimescale lets the slide run even while Time.timeScale is 0.
		iTween.MoveTo(baseObject, iTween.Hash(
			"islocal", true,
			"ignoretimescale", true,
			"time", time,
			"position", defaultLocalPosition));
		
		inputField.ActivateInputField();
		inputField.Select();
	}
	
	/// <summary>
	/// Returning '\0' makes the InputField drop the typed character, so a newline is rejected and
	/// every other character passes unchanged.
	/// </summary>
	public char ValidateInput(string text, int charIndex, char addedChar)
	{
		char result = addedChar;
		if (addedChar == '\n') {
			result = '\0';
		}
		return result;
	}
	
	void OnInputSomething(string text)
	{
		var charCount = text.Length;
		// This only displays the count, for example "Hello" gives "5/40"; nothing here stops input
		// past 40 characters.
		_txtCountTextInput.text = charCount + "/40";
		
		if (charCount == 0) {
			ShowErrorMessage("1文字以上入力してください");
		} else {
			HideErrorMessage();
		}
	}
	
	public void StartHideAnimation(float time = 0.5f)
	{
		iTween.MoveTo(baseObject, iTween.Hash(
			"islocal", true,
			"ignoretimescale", true,
			"time", time,
			"easetype", iTween.EaseType.easeInBack,
			"position", defaultLocalPosition + Vector3.up * Screen.height));
	}
	
	public void OnClickCloseButton()
	{
		// Set so that the field is restored to originText once the close delay finishes.
		backupToText = true;
		CloseMenu();
	}
	
	public void CloseMenuComplete()
	{
		if (backupToText) {
			inputField.text = originText;
			backupToText = false;
		}
	}
	
	public void CloseMenu()
	{
		StartHideAnimation(0.5f);
		StartCoroutine(CloseLater());
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
	}
	
	IEnumerator CloseLater()
	{
		// Matches the 0.5 second hide animation, so the object is deactivated only after it has
		// slid off-screen.
		yield return new WaitForSeconds(0.5f);
		CloseMenuComplete();
		gameObject.SetActive(false);
	}
	
	public void OnClickOKButton()
	{
		// An empty field sends nothing; the counter already shows the error message for this case.
		if (inputField.text.Length == 0) {
			return;
		}
		
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		StartHideAnimation(0.5f);
		HudController.GetInstance ().LoadingObj.SetActive (true);
		
		
		KwUserDataService.GetInstance().ChangeGreetingMessage(
			inputField.text,
			delegate(KwServerResponse resp) 
			{
				HudController.GetInstance ().LoadingObj.SetActive (false);

				var respRootDic = resp.Content as Dictionary<string,object>
				;
				
				// When the response holds a greeting, that greeting becomes both the field text
				// and the new originText, so the restore triggered by OnClickCloseButton keeps it.
				if (respRootDic != null && respRootDic.ContainsKey ("greeting")) {
					inputField.text = Convert.ToString (respRootDic ["greeting"]);
					originText = inputField.text;
				}

				gtLogger.Log("ChangeGreetingMessage OK");
				OnClickCloseButton();
			},
			delegate(KwServerResponse resp) 
			{
				// The failure paths also close through OnClickCloseButton, which puts the last
				// confirmed originText back into the field.
				HudController.GetInstance ().LoadingObj.SetActive (false);
				HudController.GetInstance().ShowErrorMsgDialog(resp);
				OnClickCloseButton();
			},
			delegate(System.Exception eContent) 
			{
				HudController.GetInstance ().LoadingObj.SetActive (false);
				HudController.GetInstance().ShowExceptionMsgDialog(eContent);
				OnClickCloseButton();
			}
		);
	}

	public void ShowErrorMessage(string message)
	{
		errorMessage.gameObject.SetActive(true);
		errorMessage.text = message;
	}
	
	public void HideErrorMessage()
	{
		errorMessage.gameObject.SetActive(false);
		errorMessage.text = string.Empty;
	}

	void OnDestroy()
	{
		inputField.onValueChange.RemoveListener(OnInputSomething);
	}
}
