using System.Collections.Generic;
using UnityEngine;
using pellaNo;

/// <summary>
/// Bottom bar of the HUD: the buttons that open the feed, contacts, quests, gacha, events,
/// ranking, customize and shop screens and the phone, each with a badge for news. It also keeps
/// the feature keys (gacha and event cards) the player has already opened, so their "new" marks
/// stay off.
/// </summary>
public class BottomHudController : HudControllerBase
{
	private const string FEATURE_KEY_LIST_SAVE = "BOTTOM_HUD_FEATURE_KEY_LIST";

	/// <summary>
	/// Feature keys already opened, loaded from PlayerPrefs on first use.
	/// </summary>
	private static List<string> lstFeatureKey;

	// Badges
	[SerializeField]
	private GameObject feedNotification;
	[SerializeField]
	private GameObject contactNotification;
	[SerializeField]
	private GameObject photoNotification;
	[SerializeField]
	private GameObject questNotification;
	[SerializeField]
	private GameObject shopNotification;

	[SerializeField]
	private KwPhoneChatWindow phoneChatWindow;

	/// <summary>
	/// True while the phone chat is open; taps on other chats and travel are ignored then.
	/// </summary>
	[HideInInspector]
	public bool phoneChatOpened;

	/// <summary>
	/// True while the feed screen is open.
	/// </summary>
	[HideInInspector]
	public bool IsShowFeed;

	private bool isPhoneCallbackAdded;

	#region Feature keys

	private static List<string> GetFeatureKeyList()
	{
		if (lstFeatureKey == null)
		{
			lstFeatureKey = new List<string>();
			string saved = PlayerPrefs.GetString(FEATURE_KEY_LIST_SAVE, string.Empty);
			foreach (string key in saved.Split(','))
			{
				if (key.Length > 0)
				{
					lstFeatureKey.Add(key);
				}
			}
		}
		return lstFeatureKey;
	}

	/// <summary>
	/// Records that the feature with this key has been opened; the list is saved at once.
	/// </summary>
	public static void AddFeatureKeyToList(string key)
	{
		List<string> keys = GetFeatureKeyList();
		if (keys.Contains(key))
		{
			return;
		}
		keys.Add(key);
		PlayerPrefs.SetString(FEATURE_KEY_LIST_SAVE, string.Join(",", keys.ToArray()));
		PlayerPrefs.Save();
	}

	public static bool IsExits(string key)
	{
		return GetFeatureKeyList().Contains(key);
	}

	#endregion

	#region Badges

	public void ShowNotificationFeed(bool isShow)
	{
		feedNotification.SetActive(isShow);
	}

	public void ShowNotificationAddNpcContact(bool isShow)
	{
		contactNotification.SetActive(isShow);
	}

	public void ShowNotificationPhoto(bool isShow)
	{
		photoNotification.SetActive(isShow);
	}

	public void ShowNotificationNewQuest(bool isShow)
	{
		questNotification.SetActive(isShow);
	}

	public void ShowNotificationShop(bool isShow)
	{
		shopNotification.SetActive(isShow);
	}

	#endregion

	#region Buttons

	public void OnClickFeedButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowFeedUI();
	}

	public void OnClickContactsButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowContactsUI();
	}

	public void OnClickQuestButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowListQuestUI();
	}

	public void OnClickGachaButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowGachaHud();
	}

	public void OnClickEventButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowEventUI(0);
	}

	public void OnClickRankingButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowLeaderboardUI();
	}

	public void OnClickCustomizeButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().OnClickCustomizationButton();
	}

	public void OnClickShopButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().OnClickShopButton();
	}

	/// <summary>
	/// Rings the next NPC call, if there is one, in the phone chat window.
	/// </summary>
	public void OnClickPhoneButton()
	{
		if (phoneChatOpened || KwGameManager.GetInstance().IsCharacterTalking)
		{
			return;
		}
		if (!isPhoneCallbackAdded)
		{
			// The phone window's bubble is its own HUD object, started by hand (its Start does not make one);
			// the window reports its own closing, which ends the call.
			phoneChatWindow.Init(false);
			phoneChatWindow.AddClosedCallback(OnPhoneChatClosed);
			isPhoneCallbackAdded = true;
		}
		if (!phoneChatWindow.SetupPhoneCall(null))
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		phoneChatOpened = true;
		phoneChatWindow.Open();
	}

	private void OnPhoneChatClosed(gtEvent e)
	{
		phoneChatOpened = false;
	}

	/// <summary>
	/// Ends an open phone call without waiting for the player.
	/// </summary>
	public void ClosePhoneChat()
	{
		if (!phoneChatOpened)
		{
			return;
		}
		phoneChatOpened = false;
		phoneChatWindow.Close();
	}

	#endregion
}
