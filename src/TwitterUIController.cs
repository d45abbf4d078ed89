/*
 * Tweet composer panel. StartShowAnimation fills the input with the given message plus a hashtag,
 * sets the character limit, drops the panel in from above and fades in a dark cover. Input events
 * keep the count label and the tweet button in sync. Cancel throws the panel down and tweeting
 * flies it up; both fade the cover out and call the close callback after the move. Tweeting also
 * posts the text with the SnsUIManager screenshot and reports the result in a dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Holoville.HOTween;

public class TwitterUIController : MonoBehaviour {

	[SerializeField]
	private GameObject baseObject;
	[SerializeField]
	private Image coverImage;
	[SerializeField]
	private InputField inputField;
	
	public Vector3 defaultLocalPosition;
	
	[SerializeField]
	private Text _txtCountTextInput;
	
	/// <summary>
	/// Set to 140 in Awake and reduced only for tweets with an image.
	/// </summary>
	private int twitterLimitTextLen;

	[SerializeField]
	private Button tweetButton;

	[SerializeField]
	private GameObject _popupPrefab;
	
	private Color originLocationColor;

	List<KwPlayerRelationDataModel> _lstSelectedMentionFriend;
	List<KwPlayerRelationDataModel> _lstFollowingUsers;
	
	private Action _onTweetSuccess;
	private Action _onClose;
	
	/// <summary>
	/// The cover starts fully transparent and inactive; its active state later tells
	/// OnClickCancelButton whether the panel is showing.
	/// </summary>
	void Awake()
	{
		twitterLimitTextLen = 140;
		inputField.onValueChange.AddListener(OnInputSomething);
		inputField.onEndEdit.AddListener(OnInputSomething);
		defaultLocalPosition = new Vector3(0, 800, 0);
		Color coverImageColor = coverImage.color;
		coverImageColor.a = 0f;
		coverImage.color = coverImageColor;
		coverImage.gameObject.SetActive(false);
	}

	private void ChangeTweetButtonEnable(bool enable)
	{
		tweetButton.interactable = enable;
		// The ButtonScale component is switched together with interactable, so the tweet button
		// needs one.
		tweetButton.GetComponent<ButtonScale>().enabled = enable;
	}


#region input buttons
	public void StartShowAnimation(string defualtMessage, bool withImage, Action onTweetSuccess, Action onClose)
	{
		gtLogger.Log("TwitterUIController.StartShowAnimation");
		defualtMessage += " #MIRAMIRA";
		ChangeTweetButtonEnable(false);
		
		if(withImage) {
			// The shortened URL length is subtracted, so if it were 23 the text would get 117
			// characters.
			twitterLimitTextLen = 140 - KwTwitter.GetUrlShortenLength();
			inputField.characterLimit = twitterLimitTextLen;
		}
		
		gtLogger.Log("twitterLimitTextLen: " + twitterLimitTextLen);
		_txtCountTextInput.text = "0/" + twitterLimitTextLen.ToString();
		
		inputField.text = defualtMessage;
		_onTweetSuccess = onTweetSuccess;
		_onClose = onClose;
		
		if(_lstSelectedMentionFriend == null)
		{
		    _lstSelectedMentionFriend = new List<KwPlayerRelationDataModel>();
		}
		_lstSelectedMentionFriend.Clear();
		
		// The panel starts one screen height above the parent origin with no rotation, which
		// clears any tilt left by an earlier cancel.
		baseObject.transform.localPosition = Vector3.up * Screen.height;
		baseObject.transform.rotation = Quaternion.identity;

		HOTween.To(baseObject.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3(0,120f,0))
		    .Ease(EaseType.EaseOutBack)
		);
		
		coverImage.gameObject.SetActive(true);
		
		// iTween calls ChangeConverImageA by name with each value from 0 to 0.7, so that method
		// name must stay as it is.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from", 0,
			"to", 0.7f,
			"time", 0.5f,
			"onupdate", "ChangeConverImageA"));
		
		inputField.ActivateInputField();
		inputField.Select();
	}

	private void OnInputSomething(string text)
	{
		// The count shows the raw length, spaces included, but only text containing a
		// non-whitespace character enables the button.
		_txtCountTextInput.text = text.Length + "/" + twitterLimitTextLen.ToString();
		if(text.Trim() == string.Empty)
		{
			ChangeTweetButtonEnable(false);
		}
		else
		{
			ChangeTweetButtonEnable(true);
		}
	}

	private void ChangeConverImageA(float value)
	{
		Color coverColor = coverImage.color;
		coverColor.a = value;
		coverImage.color = coverColor;
	}

	private void HiddenCoverImage(float time = 0.5f)
	{
		// Fades from 0.7 to 0, then hides the cover through CoverImageInactive, which is also
		// called by name.
		iTween.ValueTo(gameObject,iTween.Hash(
			"from", 0.7,
			"to", 0,
			"time", time,
			"onupdate", "ChangeConverImageA",
			"oncomplete","CoverImageInactive"));
	}

	private void CoverImageInactive()
	{
		coverImage.gameObject.SetActive(false);
	}

	#region Hide Methods
	private void StartHideAnimation(float time = 0.5f)
	{
		// Moves the panel to its default position plus one screen height, e.g. y = 800 + 1136 =
		// 1936 on a 1136-pixel-high screen; ignoretimescale keeps it moving while time is scaled,
		// and _onClose runs after the same time.
		iTween.MoveTo(baseObject,iTween.Hash("islocal",true, 
		                                     "ignoretimescale",true, 
		                                     "time",time,
		                                     "easetype",iTween.EaseType.easeInBack,
		                                     "position", defaultLocalPosition + Vector3.up * Screen.height));

		StartCoroutine(global::HudController.GetInstance().WaitForSomeSeconds(time, _onClose));
	}

	/// <summary>
	/// Raises the click cancel button event.
	/// </summary>
	/// <param name="time">Time.</param>
	public void OnClickCancelButton(float time = 0.5f)
	{
		// Returns while the cover is inactive, that is, before the panel has been shown or after a
		// hide fade has finished.
		if(!coverImage.gameObject.activeInHierarchy) 
		{
			return;
		}
		// Tilts the panel by a random −80° to −60° and drops it three screen heights below the
		// default position, while the cover fades out over a fixed 0.5 s.
		iTween.RotateAdd(baseObject, iTween.Hash("islocal", true,
		                                         "ignoretimescale", true,
		                                         "time", time, 
		                                         "easetype", iTween.EaseType.linear,
		                                         "z", UnityEngine.Random.Range(-80f,-60f)));
		iTween.MoveTo(baseObject,iTween.Hash("islocal",true, "ignoretimescale",true, "time",time, "easetype",iTween.EaseType.easeInCubic, "position", defaultLocalPosition + Vector3.down * Screen.height *3));
		
		HiddenCoverImage(0.5f);
		
		StartCoroutine(global::HudController.GetInstance().WaitForSomeSeconds(time, _onClose));
	}
	#endregion



	/// <summary>
	/// Raises the click tweet button event.
	/// </summary>
	public void OnClickTweetButton()
	{
		#region 図の送信
		// The panel hides and the loading object shows before the post starts; both callbacks hide
		// the loading object again.
		StartHideAnimation();
		HiddenCoverImage();
		HudController.GetInstance().LoadingObj.SetActive(true);
		
		gtLogger.Log("Call StartPostTweet");
		
		KwSystemManager.Instance.StartPostTweet(inputField.text,
		                               pellaNo.Objects.gtSingleton<SnsUIManager>.Instance.ScreenShot,
			delegate
			{
				gtLogger.Log("Tweet OK");
				global::HudController.GetInstance().LoadingObj.SetActive(false);
				if(_onTweetSuccess != null)
					_onTweetSuccess.Invoke();
					
				HudController.GetInstance().ShowModalDialog("確認", "投稿しました",null,null,"はい");
			},
			delegate(int eId, string eContent)
			{	
				gtLogger.Log("Tweet Error Callback");
				global::HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowModalDialog("エラー", eContent,null,null,"はい");
			}
		);
		
	#endregion

	}
#endregion
	
#region other methods
	private GameObject CreateObject(GameObject prefab, GameObject parent)
	{
		var go = Instantiate(prefab) as GameObject;
		// SetParent keeps the world transform by default, so the scale is reset to one afterwards.
		go.transform.SetParent(parent.transform);
		go.transform.localScale = Vector3.one;
		return go;
	}

	void OnDestroy()
	{
		// Detaches OnInputSomething from the value-change event.
		inputField.onValueChange.RemoveListener(OnInputSomething);
	}
#endregion
}
