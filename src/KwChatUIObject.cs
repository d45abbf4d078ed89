using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using pellaNo;
using pellaNo.UI;
using pellaNo.Objects;
using pellaNo.GameSystems;

[System.Serializable]
public class KwChatUIObject : gtUIObject
{
	protected Animator m_animator;   
	public gtImage mainBackground;
	public gtImage pointer;
	public gtImage phonePointer;
	public gtImage topBar;
	public gtImage questAlert;

	// Buttons
	public gtButton nextPage;

	// Images
	public gtImage nextPageImage;

	// Texts
	public gtUIText mainChatContent;
	public gtUIText speakerName;

	// Speaker Icons
	public List<gtImage> speakerIcons = new List<gtImage>();
	public GameObject speakerIconContainer;
	private gtImage m_activeSpeakerIcon; //current active icon

	// Option Buttons
	public GameObject optionsButtonContainer;
	public KwChatOptionUIObject chatOptionBtnPrefab;

	public static readonly Color32 kUI_StarColourA = new Color32(255, 200, 70, 255);
	public static readonly Color32 kUI_StarColourB = new Color32(255, 184, 184, 255);
	public static readonly Color32 kUI_StarColourC = new Color32(184, 210, 120, 255);
	public static readonly Color32 kUI_StarColourD = new Color32(146, 210, 210, 255);
	public static readonly Color32 kUI_StarColourE = new Color32(200, 200, 200, 255);
	public static readonly Color32 kUI_StarColourNone = new Color32(190, 140, 240, 255);

	// Animation Speed
	public static readonly float OptionBtnTweenTime = 666.666687f / 2;
	public int openTweenTime = 150;
	internal int nowOpenTweenTime;
	public int fadeInOutTweenTime = 50;
	internal int nowFadeInOutTweenTime;

	// Closing and Opening positioning
	public float chatBoxClosedWidth = 56.0f;
	public float chatBoxClosedHeight = 60.0f;
	public float chatBoxOpenedWidth = 450.0f;
	public float textSideMargin = 50.0f; // Indent and right wrap
	/// <summary>
	/// GetChatOpenedHeight counts this value twice, once for the top and once for the bottom.
	/// </summary>
	public float textTopBottomMargin = 60.0f; // Has to be twice the regular size because we animate this too.

	private ChatWindowStyle m_chatWindowStyle;
	private NavigationButton[] buttons;

	/// <summary>
	/// Teh chat window state.
	/// </summary>
	public enum ChatWindowState
	{
		Closing,
		Closed,
		Opening,
		Opened
	}

	private ChatWindowState m_windowState = ChatWindowState.Closed;

	public ChatWindowState animState
	{
		get { return m_windowState; }
	}

	/// <summary>
	/// Teh animation style. Right and Left are for dialogue exchanges with multiple people.
	/// </summary>
	public enum ChatWindowStyle
	{
		Normal,
		NormalLeft,
		Quest,
		QuestLeft,
		PhoneCall
	}

	/// <summary>
	/// Used to help dynamically style the chat box with fame ranking/rarity.
	/// </summary>
	public enum FameRank
	{
		None = 0,
		E  = 1,
		D  = 2,
		C  = 3,
		B  = 4,
		A  = 5,
		Count
	}

	// Constructor
	public KwChatUIObject()
	{
	}

	// Loading stuff
	protected override void Init()
	{
		base.Init();

		// Tweening Stuff
		ResetOpenTweenTime();
		ResetFadeInOutTweenTime();

		// Background Windows.
		if(mainBackground != null)
			mainBackground.Start();

		// Fame Bar.
		if(topBar != null)
			topBar.Start();
		
		// Quest Ctrl
		if(questAlert != null)
			questAlert.Start();
		
		// The Pointer.
		if(pointer != null)
			pointer.Start();

		// Disabled button
		if(nextPage != null)
			nextPage.Start();

		// The content text.
		if(mainChatContent != null)
			mainChatContent.Start();

		// The speaker text.
		if(speakerName != null)
			speakerName.Start();

		// The speaker icons.
		for(int i = 0; i < speakerIcons.Count; ++i)
		{
			// Icons start hidden, and SetSpeakerIcon shows one.
			speakerIcons[i].gameObject.SetActive(false);
		}

		speakerIconContainer.SetActive(false);

		m_animator = GetComponent<Animator>();

		// Fuck.
		// There's a different resolution anim required.
		// Mostly it's just scale.
		if(gtHelpers.GetIs2xDevice())
		{
			// Scale the chat box.
			chatBoxClosedWidth 	*= 2.0f;
			chatBoxClosedHeight	*= 2.0f;
			chatBoxOpenedWidth 	*= 2.0f;
			textSideMargin 	*= 2.0f;
			textTopBottomMargin *= 2.0f;

			// Doesn't scale with the content fitter.
			mainChatContent.text.fontSize *= 2;
			mainChatContent.rectTransform.sizeDelta *= 2.0f;
			mainChatContent.rectTransform.anchoredPosition *= 2.0f;

			speakerName.text.fontSize *= 2;
			speakerName.rectTransform.sizeDelta = new Vector2(speakerName.rectTransform.sizeDelta.x, speakerName.rectTransform.sizeDelta.y * 2.0f);

			topBar.rectTransform.sizeDelta = new Vector2(topBar.rectTransform.sizeDelta.x, topBar.rectTransform.sizeDelta.y * 2.0f);

			// Scale images.
			questAlert.rectTransform.sizeDelta *= 2.0f;
			nextPage.rectTransform.sizeDelta *= 2.0f;
			nextPage.rectTransform.anchoredPosition *= 2.0f;
			pointer.rectTransform.sizeDelta *= 2.0f;
		}

		// Set closed position.
		rectTransform.sizeDelta = new Vector2(chatBoxClosedWidth, chatBoxClosedHeight);
	}

	// Handle Raising all the touch shit.
	public void OnClick()
	{
		// Ignore phone chats clicked while phone is up.
		if(HudController.GetInstance().bottomHudController.phoneChatOpened && gameObject.transform.parent.name.Equals("phone_chat_window") == false)
			return;
		if (HudController.GetInstance().bottomHudController.IsShowFeed)
			return;

		PopupHudBase.Instance.ShowShield();

		// Do not raise this event if options are being displayed without the chat window opened. They should not be clickable at this point.
		if(animState == ChatWindowState.Opened && m_chatOptionObjects.Count > 0)
			return;

		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		gtTouchEvent touchEvent = new gtTouchEvent(ETouchEvent_Type.Click, Vector3.zero, this.gameObject);
		Raise(touchEvent);
	}

	public void OnTouchOff()
	{
		// use this function for adding sounds.
		gtTouchEvent touchEvent = new gtTouchEvent(ETouchEvent_Type.Off, Vector3.zero, this.gameObject);
		Raise(touchEvent);		
	}

	/// <summary>
	/// Animate the window's open sequence.
	/// </summary>
	public void Open()
	{
		// Check the state.
		if(m_windowState == ChatWindowState.Opened)
		{
			// If the window is already open, this still raises Opened, so a caller waiting for
			// that event gets it.
			OnOpenComplete(null);
			return;
		}
		else if(m_windowState != ChatWindowState.Closed)
		{
			// Calls made while the window is Opening or Closing are dropped.
			return;
		}

        KwGameManager.GetInstance().IsCharacterTalking = true;
        SystemNotificationController.Instance.showBottomHideFlag = true;

		// The found buttons are kept so that Close re-enables the same set that was disabled here.
		buttons = GameObject.FindObjectsOfType<NavigationButton>();
		foreach(NavigationButton button in buttons)
		{
			button.GetComponentInChildren<Button>().enabled = false;
		}

		// Actually open that shit.
		// Play the open animation.
		if(m_chatWindowStyle != ChatWindowStyle.PhoneCall)
		{
			if(m_chatWindowStyle == ChatWindowStyle.NormalLeft || m_chatWindowStyle == ChatWindowStyle.QuestLeft)
			{
				m_animator.Play("chat_open_left");
			}
			else
			{
				m_animator.Play("chat_open");
			}
		}

		// The state is set before the tween starts, so a second Open during the tween reaches the
		// early return.
		m_windowState = ChatWindowState.Opening;

		// Tween the scale additively.	
		gtTweener.AddTween(this, nowOpenTweenTime, gtTweener.EProgressStyle.EaseIn, true).TweenDimensions(new Vector2(chatBoxOpenedWidth, GetChatOpenedHeight())).WithCallback(FadeIn);
	}

	/// <summary>
	/// Animate the window's close sequence.
	/// </summary>
	public void Close()
	{
		if(m_windowState == ChatWindowState.Closed)
		{
			OnCloseComplete(null);
			return;
		}

		// The navigation buttons are re-enabled before the state check. A Close call during
		// Opening or Closing therefore unblocks navigation even though it doesn't start closing.
		foreach(NavigationButton button in buttons)
		{
			button.GetComponentInChildren<Button>().enabled = true;
		}

		if(m_windowState != ChatWindowState.Opened)
		{
			return;
		}

		// The close runs in order: hide options, hide the buttons, fade out, tween to the closed
		// size, then OnCloseComplete.
		HideOptions();
	}

	private void Close(gtEvent e)
	{
		m_windowState = ChatWindowState.Closing;

		// Tween closed.
		gtTweener.AddTween(this, nowOpenTweenTime, gtTweener.EProgressStyle.EaseIn, true).TweenDimensions(new Vector2(chatBoxClosedWidth, chatBoxClosedHeight)).WithCallback(OnCloseComplete);
	}

	private void FadeIn(gtEvent e)
	{
		gtTweenObject tween = null;

		// Fade in the speaker icon.
		if(m_activeSpeakerIcon != null)
		{
			tween = gtTweener.AddTween(m_activeSpeakerIcon.transform.parent.GetComponent<gtImage>(), nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
			tween = gtTweener.AddTween(m_activeSpeakerIcon.transform.GetChild(0).GetComponent<gtImage>(), nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
			tween = gtTweener.AddTween(m_activeSpeakerIcon, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
		}

		// Fade in top bar.
		if(topBar != null)
		{
			tween = gtTweener.AddTween(topBar, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
		}

		// Fade in next page button.
		if(nextPageImage != null)
		{
			tween = gtTweener.AddTween(nextPageImage, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
		}

		// Fade in the content text.
		if(mainChatContent != null)
		{
			tween = gtTweener.AddTween(mainChatContent, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
		}

		// Fade in speaker name.
		if(speakerName != null)
		{
			tween = gtTweener.AddTween(speakerName, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
		}

		// Show and tween the options if there are any.
		if(tween != null)
		{
			tween.WithCallback(ShowOptions);
		}
		else
		{
			ShowOptions(null);
		}
	}
	
	private void FadeOut(gtEvent e)
	{
		gtTweenObject tween = null;

		// Fade out the speaker icon.
		if(m_activeSpeakerIcon != null)
		{
			tween = gtTweener.AddTween(m_activeSpeakerIcon.transform.parent.GetComponent<gtImage>(), nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
			tween = gtTweener.AddTween(m_activeSpeakerIcon.transform.GetChild(0).GetComponent<gtImage>(), nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
			tween = gtTweener.AddTween(m_activeSpeakerIcon, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
		}
		
		// Fade out top bar.
		if(topBar != null)
		{
			tween = gtTweener.AddTween(topBar, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
		}

		// Fade out next page button.
		if(nextPageImage != null)
		{
			tween = gtTweener.AddTween(nextPageImage, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
		}

		// Fade out the content text.
		if(mainChatContent != null)
		{
			tween = gtTweener.AddTween(mainChatContent, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
		}

		// Fade out speaker name.
		if(speakerName != null)
		{
			tween = gtTweener.AddTween(speakerName, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
		}

		// Tween to close.
		if(tween != null)
			tween.WithCallback(Close);
		else
			Close(null);
	}

	/// <summary>
	/// Helper function to tween in the option buttons.
	/// </summary>
	private void ShowOptions(gtEvent e)
	{
		if(m_chatOptionObjects.Count == 0)
		{
			OnOpenComplete(null);
		}
		else
		{
			TweenOptionButtons(false, OnOpenComplete);
		}
	}

	private void HideOptions()
	{
		if(m_chatOptionObjects.Count == 0)
		{
			FadeOut(null); // Go on to the next part of the close animation.
		}
		else
		{
			TweenOptionButtons(true, OptionButtonsHidden);
		}
	}

	/// <summary>
	/// Tweens the option buttons on/offscreen.
	/// </summary>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	public void TweenOptionButtons(bool hide, gtTweenObject.TweenCallbackFunction callback)
	{
		if(m_chatOptionObjects.Count == 0)
			return;

		for(int i = 0; i <  m_chatOptionObjects.Count; ++i)
		{
			m_chatOptionObjects[i].gameObject.SetActive(true);

			// Tween the options as a squiggle this time.
			gtTweenObject tween  = gtTweener.AddTween(m_chatOptionObjects[i], OptionBtnTweenTime, gtTweener.EProgressStyle.Linear, true);
			if(!gtHelpers.GetIs2xDevice()){
				// The curve area and radius depend on the device. The 2x branch doubles each of
				// them: 410x65 becomes 820x130, and 450 becomes 900.
				tween.TweenCurved(i, 0.0f, 0.0f,new Rect(0, 0, 410, 65), 450, hide, false);
			}
			else{
				tween.TweenCurved(i, 0.0f , 0.0f, new Rect(0, 0, 820, 130), 900, hide, false);
			}
			
			// The callback goes on the first button's tween only, so it fires once per batch and
			// not once per button. All buttons share OptionBtnTweenTime, so they all finish
			// together.
			if(i == 0)
			tween.WithCallback(callback);
		}
	}

	private void OptionButtonsHidden(gtEvent e)
	{
		// Hide the buttons (Also includes FadeOut)
		for(int i = 0; i <  m_chatOptionObjects.Count; ++i)
		{
			m_chatOptionObjects[i].gameObject.SetActive(false);
		}

		FadeOut(null); // Go on to the next part of the close animation.
	}

	/// <summary>
	/// Raise the open complete event.
	/// </summary>
	/// <param name="e">E.</param>
	private void OnOpenComplete(gtEvent e)
	{
        // These flags are set again here because the already-Opened path in Open reaches this
        // method without passing through the start of Open.
        KwGameManager.GetInstance().IsCharacterTalking = true;
        SystemNotificationController.Instance.showBottomHideFlag = true;

		m_windowState = ChatWindowState.Opened;

		// Send the event.
		stKwChatEvent chatEvent = new stKwChatEvent(stKwChatEventType.Opened, this);
		Raise(chatEvent);
	}

	private void OnCloseComplete(gtEvent e)
	{
		KwGameManager.GetInstance().IsCharacterTalking = false;

		// Reset to the closed size.
		rectTransform.sizeDelta = new Vector2(chatBoxClosedWidth, chatBoxClosedHeight);

		// Unity cannot start a coroutine on an inactive object, so the delayed notification check
		// runs only while this object is active.
		if(this.gameObject.activeSelf == true)
		{
            StartCoroutine(
				HudController.GetInstance().WaitForSomeSeconds(0.3f, 
			() => {
                       if (SystemNotificationController.Instance.CheckShowNotifi())
                       {
                           SystemNotificationController.Instance.ShowNotification();
                       }
					} )
			);
		}

		// Update state and reset the tweenie.
		m_windowState = ChatWindowState.Closed;

		// Any change made to the now* times lasts for one open/close cycle only. The next cycle
		// goes back to the inspector values.
		ResetOpenTweenTime();
		ResetFadeInOutTweenTime();

		// Send the event. Boom.
		stKwChatEvent chatEvent = new stKwChatEvent(stKwChatEventType.Closed, this);
		Raise(chatEvent);

		// This runs after the Closed event has been raised.
		if(onCompleteClose != null)
			onCompleteClose();
	}

	public Action onCompleteClose;

	/// <summary>
	/// Sets the chat box style.
	/// </summary>
	/// <param name="isRight">If set to <c>true</c> is right.</param>
	/// <param name="isQuest">If set to <c>true</c> is quest.</param>
	public void SetStyle(bool isRight, bool isQuest)
	{
		// Each flag becomes one bit, with isRight as bit 1 and isQuest as bit 0. For example,
		// right and quest gives 2 | 1 = 3, which is Quest. If isRight is false, the result is
		// always one of the Left styles.
		int styleBits = (isRight ? 1 : 0 ) << 1 | (isQuest ? 1 : 0); // Just take each bool as 1's and 0's and flip direction.
		switch(styleBits)
		{
			// isRight = 0
			case 0: //isQuest = 0
				SetStyle(ChatWindowStyle.NormalLeft);
				break;
			
			case 1: //isQuest = 1
				SetStyle(ChatWindowStyle.QuestLeft);
				break;
			
			// isRight = 1
			case 2: //isQuest = 0
				SetStyle(ChatWindowStyle.Normal);
				break;
			
			case 3: //isQuest = 1
				SetStyle(ChatWindowStyle.Quest);
				break;
		}
	}

	public void SetStyle(ChatWindowStyle style)
	{
		m_chatWindowStyle = style;
		SetStartingLook();
	}

	// Just play the animation.
	private void SetStartingLook()
	{
		if(m_animator == null)
		{
			return;
		}

		switch(m_chatWindowStyle)
		{
			case ChatWindowStyle.NormalLeft:
				m_animator.Play("chat_normal_left");
				break;
			case ChatWindowStyle.QuestLeft:
				m_animator.Play("quest_chat_left");
				break;
			case ChatWindowStyle.Normal:
				m_animator.Play("chat_normal");
				break;
			case ChatWindowStyle.Quest:
				m_animator.Play("quest_chat");
				break;
			case ChatWindowStyle.PhoneCall:
				m_animator.Play("phone_call");
				break;
		}
	}

	public AudioClip phoneCallSound;

	string GetStyleAnimation()
	{
		if(m_chatWindowStyle == ChatWindowStyle.PhoneCall) 
		{
			return "phone_call";
		}
		else 
		{
			// Check the state: If its not closed, then it should be in the open style
			if(m_windowState != ChatWindowState.Closed)
			{

				// Because the phone call style does not care about the direction we don't have to worry about in in this state.
				switch(m_chatWindowStyle)
				{
					case ChatWindowStyle.Normal:
					case ChatWindowStyle.Quest:
						return "chat_open";

					case ChatWindowStyle.NormalLeft:
					case ChatWindowStyle.QuestLeft:
						return "chat_open_left";

					default:
						break;
				}
			}

			switch(m_chatWindowStyle)
			{
				case ChatWindowStyle.NormalLeft:
					return "chat_normal_left";

				case ChatWindowStyle.QuestLeft:
					return "quest_chat_left";

				case ChatWindowStyle.Normal:
					return "chat_normal";

				case ChatWindowStyle.Quest:
					return "quest_chat";
			}
		}

		// This is reached only for a style with no clip name. Update would then try to play an
		// empty name.
		return string.Empty;
	}

	public void ResetOpenTweenTime()
	{
		nowOpenTweenTime = openTweenTime;
	}

	public void ResetFadeInOutTweenTime()
	{
		nowFadeInOutTweenTime = fadeInOutTweenTime;
	}

	//Hackitty hack hack - This is to counter a bug that happens when a developer makes a change to the scene while the component with animation is running. The result is that the animation seems to have no animation at all. This *should* break when the animation keeps getting overridden.
	public void Update()
	{
		// Check the animation.
		AnimatorClipInfo[] currAnimations = m_animator.GetCurrentAnimatorClipInfo(0);

		string strStyleAnim = GetStyleAnimation();
		bool bValid = false;
		for(int i = 0; i < currAnimations.Length; ++i)
		{
			var animInfo = currAnimations[i];
			if(strStyleAnim == animInfo.clip.name)
			{
				bValid = true;
				break;
			}
		}

		if(bValid == false && m_animator != null)
		{
			m_animator.Play(strStyleAnim);
		}

		// Fix the transform for the speaker icon?
		if(m_activeSpeakerIcon != null)
		{
			// The icon is pinned to its parent's origin every frame.
			m_activeSpeakerIcon.transform.localPosition = Vector2.zero; //this is done every frame??
		}

		// Do the next page shit.
		if(m_windowState == ChatWindowState.Closed)
		{
			if(nextPageImage != null)
			{
				gtTweener.AddTween(nextPageImage, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(0.0f);
			}
		}
		else if(m_windowState == ChatWindowState.Opened)
		{
			if(nextPageImage != null)
			{
				gtTweener.AddTween(nextPageImage, nowFadeInOutTweenTime, gtTweener.EProgressStyle.Linear, true).TweenAlpha(1.0f);
			}
		}
	}

	/// <summary>
	/// Sets the main chat content. If the window is already open then this text will be tweened in and resize the window.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetMainChatContent(string text)
	{
		if(mainChatContent == null)
		{
			return;
		}

		mainChatContent.text.text = text;

		// Check if its open and animate.
		if(m_windowState == ChatWindowState.Opened)
		{
			gtTweener.AddTween(this, nowOpenTweenTime, gtTweener.EProgressStyle.EaseIn, true).TweenDimensions(new Vector2(chatBoxOpenedWidth, GetChatOpenedHeight()));
		}
	}

	public void StyleForNPC(int rank)
	{
		SetSpeakerIcon(rank);
		SetTopBarColor(rank);
	}

	public void SetSpeakerName(string name)
	{
		if(speakerName == null)
		{
			return;
		}

		speakerName.text.text = name;
	}

	public void SetSpeakerIcon(int selection)
	{
		if(selection < 0)
			return;

		if(speakerIcons.Count == 0)
		{
			return;
		}
		else if(speakerIcons.Count <= selection)
		{
			selection = speakerIcons.Count;
		}

		// Hide the existing one.
		for(int i = 0; i < speakerIcons.Count; ++i)
		{
			speakerIcons[i].gameObject.SetActive(false);
		}

		// Set off and display
		if(selection != 0)
		{
			m_activeSpeakerIcon = speakerIcons[Mathf.Max(selection-1,0)];
			m_activeSpeakerIcon.gameObject.SetActive(true);

			Image blankBG = speakerIconContainer.GetComponent<Image>();
			if(blankBG != null)
			{
				blankBG.enabled = true;
			}
		}
		else
		{
			Image blankBG = speakerIconContainer.GetComponent<Image>();
			if(blankBG != null)
			{
				blankBG.enabled = false;
			}
		}
	}

	/// <summary>
	/// Sets the top bar color.
	/// </summary>
	/// <param name="selection"> A value from 0-5.</param>
	public void SetTopBarColor(int selection)
	{
		if(topBar == null)
		{
			return;
		}

		Color colour = kUI_StarColourNone;

		// Assign the colours.
		switch((FameRank)selection)
		{
			// Any value outside 0 to 5 falls through to the A colour.
			default:
			case FameRank.A:
				colour = kUI_StarColourA;
				break;

			case FameRank.B:
				colour = kUI_StarColourB;
				break;

			case FameRank.C:
				colour = kUI_StarColourC;
				break;

			case FameRank.D:
				colour = kUI_StarColourD;
				break;

			case FameRank.E:
				colour = kUI_StarColourE;
				break;

			case FameRank.None:
				colour = kUI_StarColourNone;
				break;
		}
		// The current alpha is kept so that a colour change during or after a fade doesn't make
		// the bar visible again.
		colour.a = topBar.image.color.a;

		// Switch based on the rank.
		topBar.image.color = colour;
	}

	public void HideNextPageButton()
	{
		if(nextPage == null)
		{
			return; //safe check
		}

		nextPage.gameObject.SetActive(false);
	}
	
	public void ShowNextPageButton()
	{
		if(nextPage == null)
		{
			return; //safe check
		}

		nextPage.gameObject.SetActive(true);
	}

	#region OptionButtons

	private List<KwChatOptionUIObject> m_chatOptionObjects = new List<KwChatOptionUIObject>();

	// Used to store currently active buttons while new ones are chatting.
	private List<KwChatOptionUIObject> m_waitingChatOptionObjects = new List<KwChatOptionUIObject>();

	/// <summary>
	/// Adds a chat option.
	/// </summary>
	/// <returns>The chat option.</returns>
	/// <param name="text">Text.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="data">Data.</param>
	public KwChatOptionUIObject AddOptionButton(string text, gtEventHandler.CallbackFunction callback, object data = null)
	{
		if(chatOptionBtnPrefab == null)
			throw new gtException("You are trying to add option buttons and no chatOptionBtnPrefab is specified for the window.");

		// Replicate the prefab.
		KwChatOptionUIObject newButton = Instantiate(chatOptionBtnPrefab);
		
		// Start the new object because its component was enabled SO IT IS NOT STARTED LOL
		newButton.Start();
		
		// Resize for 2x devices.
		if(gtHelpers.GetIs2xDevice()){
			newButton.rectTransform.sizeDelta *= 2.0f;
			newButton.optionText.text.fontSize *= 2;
			newButton.optionText.rectTransform.sizeDelta *= 2.0f;
		}
		
		// Add the seleted callback.
		newButton.AddCallback(ETouchEvent_Type.Click, callback, data);
		
		// Hide it while we're placing
		newButton.gameObject.SetActive(false);
		
		// Set the button text.
		newButton.SetOptionText(text);
		
		// Add to the parent.
		if(optionsButtonContainer != null)
		{
			newButton.transform.SetParent(optionsButtonContainer.transform);
		}
		else
		{
			newButton.transform.parent = transform;
		}
		
		newButton.rectTransform.anchoredPosition = Vector2.zero;
		// The scale is reset to one after parenting.
		newButton.transform.localScale = Vector3.one; // Unity fucked prefabs and changes theri scale down to 4/5( 0.8 )
		
		// New buttons wait here and are not shown until SetNewOptionButtonsActive swaps them in.
		m_waitingChatOptionObjects.Add(newButton);
		
		// Return that shit.
		return newButton;
	}

	/// <summary>
	/// Sets the buttons active - it will continue the tween off if there are existing buttons.
	/// </summary>
	public void SetNewOptionButtonsActive()
	{
		// When the window is Closed, the old buttons are swapped out with no tween. ShowOptions
		// tweens the new ones in on the next open.
		if(m_windowState == ChatWindowState.Closed)
		{
			// Just destroy and switch already.
			DeleteAllOptionButtons();
			m_chatOptionObjects.AddRange(m_waitingChatOptionObjects);
			m_waitingChatOptionObjects.Clear();
		}
		else if(m_chatOptionObjects.Count > 0)
		{
			// The old buttons are tweened off first, and SwitchOptionButtons swaps them and tweens
			// the new ones in.
			TweenOptionButtons(true, SwitchOptionButtons);
		}
		else
		{
			// No tween required.
			SwitchOptionButtons(null);
		}
	}
	
	public void RemoveAllOptionButtons()
	{
		// Only a fully Opened window tweens its buttons out. In every other state they are
		// destroyed at once.
		if(m_windowState == ChatWindowState.Opened)
		{
			TweenOptionButtons(true, DeleteAllOptionButtons);
		}
		else
		{
			DeleteAllOptionButtons(null);
		}
	}

	/// <summary>
	/// Deletes all option buttons.
	/// </summary>
	public void DeleteAllOptionButtons(gtEvent e = null)
	{
		for(int i = 0; i < m_chatOptionObjects.Count; ++i)
		{
			// Destroy the object.
			Destroy(m_chatOptionObjects[i].gameObject);
		}
		
		m_chatOptionObjects.Clear();
	}

	private void SwitchOptionButtons(gtEvent e)
	{
		DeleteAllOptionButtons();
		
		// Add the new ones we saved and tween them in.
		m_chatOptionObjects.AddRange(m_waitingChatOptionObjects);
		
		m_waitingChatOptionObjects.Clear();
		
		// No callback is given, so nothing is raised when the new buttons finish tweening in.
		TweenOptionButtons(false, null);
	}

	#endregion

	/// <summary>
	/// Returns the New size of the window give the amount of content.
	/// </summary>
	/// <returns>The chat opened height.</returns>
	public float GetChatOpenedHeight()
	{
		float newHeight = textTopBottomMargin * 2;

		// Get additional height from the text area. 
		if(mainChatContent != null)
		{
			newHeight += mainChatContent.text.preferredHeight;
		}

		// Return it.
		return newHeight;
	}
}
