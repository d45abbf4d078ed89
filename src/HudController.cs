using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;
using pellaNo.Manager;
using pellaNo.Rendering;

/// <summary>
/// The HUD of the HudScene, kept across scene loads and reached through GetInstance. It owns the
/// status bars (top, bottom, location), opens the screens that cover the scene one at a time
/// (feed, gacha, quest list, contacts, ranking, invite picker), the shops, the popups and the
/// modal dialogs, and holds the loading overlay and the shared avatar scenes.
/// </summary>
public class HudController : MonoBehaviour
{
	private static HudController instance;

	/// <summary>
	/// The camera drawing the HUD (the first Camera under it, as the web-view popups look it up).
	/// </summary>
	[SerializeField]
	private Camera hudCamera;

	// Status bars
	public TopHudController topHudController;
	public BottomHudController bottomHudController;
	public LocationHudController locationHudController;

	// Screens opened from the HUD
	public GachaHudController gachaHudController;
	[SerializeField]
	private FeedHudController feedHudController;
	[SerializeField]
	private QuestUIController questUIController;
	[SerializeField]
	private ContactsHudController contactsHudController;
	[SerializeField]
	private ContactsSelectorHudController contactsSelectorHudController;
	[SerializeField]
	private LeaderboardController leaderboardController;
	[SerializeField]
	private IAPHudController iapHudController;
	[SerializeField]
	private GameCurrencyShopHudController gameCurrencyShopHudController;
	[SerializeField]
	private MiniGameHudController miniGameHudController;

	// Other parts of the HUD scene
	[SerializeField]
	private MyRoomHudController myRoomHudController;
	[SerializeField]
	private RankingController rankingController;
	[SerializeField]
	private SceneFrontHudCanvas sceneFrontHudCanvas;
	[SerializeField]
	private PopupHudBase popupHudBase;
	[SerializeField]
	private SystemNotificationController systemNotificationController;
	[SerializeField]
	private GameNotificationController gameNotificationController;
	[SerializeField]
	private SpotLightController spotLightController;
	[SerializeField]
	private DirectiveTutorialDialogController directiveTutorialDialog;

	// Dialogs
	[SerializeField]
	private ModalDialogController modalDialog;
	[SerializeField]
	private ModalDialogController yesNoModalDialog;
	[SerializeField]
	private ModalDialogController diamondLackModalDialog;
	[SerializeField]
	private CoinExchangeModalDialogController coinExchangeModalDialog;
	[SerializeField]
	private MoneyThreeSelectModalDialogController moneyThreeSelectModalDialog;
	[SerializeField]
	private ModalDialogController loadingDialog;
	[SerializeField]
	private InputUserBirthdayModalDialogController inputUserBirthdayDialog;
	[SerializeField]
	private InputUserNameDialogController inputUserNameDialog;

	// Popups made on demand
	[SerializeField]
	private GameObject giftBoxPrefab;
	[SerializeField]
	private GameObject eventViewPrefab;
	[SerializeField]
	private GameObject eventDetailPopupPrefab;
	[SerializeField]
	private GameObject questClearPopupPrefab;
	[SerializeField]
	private GameObject eventClearPopupPrefab;
	[SerializeField]
	private GameObject projectStartScreenPrefab;

	public GameObject LoadingObj;
	public GameObject popupParent;
	public GameObject dialogParent;
	public GameObject sendGiftParent;
	public GameObject flashPlayerParent;
	[SerializeField]
	private GameObject effectParent;

	// Avatar scenes shared by the contact and ranking screens
	public FlashScene FlashPlayer;
	public FlashScene FlashMaleNpc;
	public FlashScene FlashFemaleNpc;

	// Tab look shared by the ContactTabButtonController tabs
	public Sprite tabBkgrPressedSprite;
	public Sprite tabBkgrDisabledSprite;
	public Color enableTextColor = new Color(1f, 1f, 1f, 1f);
	public Color disableTextColor = new Color(0.44705883f, 0.44705883f, 0.44705883f, 1f);

	[SerializeField]
	private float spotLightScale = 100f;

	/// <summary>
	/// The screen opened through ShowHud, or null. Only one is open at a time.
	/// </summary>
	private HudControllerBase currentShownHud;
	// Bars hidden by ShowHud and shown again by HideCurrentShownHud.
	private bool restoreBottomHud;
	private bool restoreLocationHud;

	private EventViewController eventViewController;
	private QuestClearPopupController questClearPopup;
	private EventClearPopupController eventClearPopup;

	/// <summary>
	/// Requests for a dialog that is still on screen wait here and are shown one after another,
	/// so a callback may open the same kind of dialog again while its own one is closing.
	/// </summary>
	private Dictionary<ModalDialogController, Queue<Action>> dialogQueues = new Dictionary<ModalDialogController, Queue<Action>>();
	private HashSet<ModalDialogController> drainingDialogs = new HashSet<ModalDialogController>();

	public static HudController GetInstance()
	{
		return instance;
	}

	public MiniGameHudController MiniGameHudController
	{
		get { return miniGameHudController; }
	}

	public string InputBirthYear
	{
		get { return inputUserBirthdayDialog.InputBirthYear; }
	}

	public string InputBirthMonth
	{
		get { return inputUserBirthdayDialog.InputBirthMonth; }
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this.gameObject);

		// The bars stay hidden until ShowAllHud, and the screens until they are opened. The IAP
		// shop hides itself in its Start.
		HudControllerBase[] closedAtStart = new HudControllerBase[] {
			topHudController, bottomHudController, locationHudController,
			gachaHudController, feedHudController, questUIController, contactsHudController,
			contactsSelectorHudController, leaderboardController, gameCurrencyShopHudController,
			miniGameHudController
		};
		foreach (HudControllerBase hud in closedAtStart)
		{
			if (hud != null)
			{
				hud.gameObject.SetActive(false);
			}
		}
		// Dialogs are switched on only while they are open.
		MonoBehaviour[] dialogs = new MonoBehaviour[] {
			modalDialog, yesNoModalDialog, diamondLackModalDialog, coinExchangeModalDialog,
			moneyThreeSelectModalDialog, loadingDialog, inputUserBirthdayDialog, inputUserNameDialog
		};
		foreach (MonoBehaviour dialog in dialogs)
		{
			if (dialog != null)
			{
				dialog.gameObject.SetActive(false);
			}
		}
		if (LoadingObj != null)
		{
			LoadingObj.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#region Objects and waits

	/// <summary>
	/// Instantiates prefab under parent at the given local position with unit scale.
	/// </summary>
	public GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 position)
	{
		GameObject obj = Instantiate(prefab);
		if (parent != null)
		{
			obj.transform.SetParent(parent.transform);
		}
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = position;
		return obj;
	}

	/// <summary>
	/// Runs onFinish after time seconds; the caller starts the returned routine.
	/// </summary>
	public IEnumerator WaitForSomeSeconds(float time, Action onFinish)
	{
		yield return new WaitForSeconds(time);
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public void AddEffect(GameObject effect)
	{
		effect.transform.SetParent(effectParent.transform);
		effect.transform.localScale = Vector3.one;
	}

	public bool IsAlphaNumeric(string text)
	{
		// Half-width letters and digits only; an empty string does not count.
		return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"\A[0-9A-Za-z]+\z");
	}

	/// <summary>
	/// Opens the mail app. The subject is used as given (callers escape it); the body is escaped
	/// here.
	/// </summary>
	public void ComposeMail(string subject, string recipient, string body)
	{
		string url = "mailto:" + recipient + "?subject=" + subject + "&body=" + Uri.EscapeDataString(body);
		Application.OpenURL(url);
	}

	#endregion

	#region Status bars

	public void InitTopbarInfo()
	{
		topHudController.InitData();
		// The fan panel shows the player's fans and star rank, and follows them from here on.
		rankingController.CheckTutorial();
	}

	/// <summary>
	/// Shows the top and bottom bars, and the location bar too when isShowLocationHud is set (the
	/// player's own room shows none).
	/// </summary>
	public void ShowAllHud(bool isShowLocationHud)
	{
		ShowTopHud();
		ShowBottomHud();
		if (isShowLocationHud)
		{
			ShowLocationHud();
		}
	}

	public void HideAllHud()
	{
		HideTopHud();
		HideBottomHud();
		HideLocationHud();
	}

	public void ShowTopHud()
	{
		topHudController.StartShowAnimation(0.5f);
	}

	public void HideTopHud()
	{
		topHudController.StartHideAnimation(0.5f);
	}

	public void ShowBottomHud()
	{
		bottomHudController.StartShowAnimation(0.5f);
	}

	public void HideBottomHud()
	{
		bottomHudController.StartHideAnimation(0.5f);
	}

	public void ShowLocationHud()
	{
		locationHudController.StartShowAnimation(0.5f);
	}

	public void HideLocationHud()
	{
		locationHudController.StartHideAnimation(0.5f);
	}

	public void ChangeLocationName(string locationName)
	{
		locationHudController.ChangeLocationName(locationName);
	}

	/// <summary>
	/// Shows or hides the overlay canvas in front of the scene; the customize and shop scenes hide
	/// it while they are open.
	/// </summary>
	public void SetOverlayUIView(bool isVisible)
	{
		sceneFrontHudCanvas.gameObject.SetActive(isVisible);
	}

	/// <summary>
	/// Screen position of the status icon a reward of this type flies to: the mini-game icon for
	/// "project", otherwise the top bar icon.
	/// </summary>
	public Vector3 GetStatusIconPosition(string type)
	{
		Vector3 position;
		if (type == "project")
		{
			position = miniGameHudController.GetIconPosition();
		}
		else
		{
			position = topHudController.GetIconPosition(type);
		}
		return hudCamera.WorldToScreenPoint(position);
	}

	public void PlayStatusBarIconAnimation(string type)
	{
		topHudController.PopStatusIcon(type);
	}

	/// <summary>
	/// Reloads the HUD's copy of the player's avatar from the player's saved avatar data.
	/// </summary>
	public void UpdatePlayerAvatar()
	{
		AvatarService.GetInstance().LoadAvatarData(FlashPlayer, KwGameManager.GetInstance().PlayerInfo.avatarJson, false);
	}

	/// <summary>
	/// Called before a scene change to sceneName: a phone chat still open belongs to the scene
	/// being left, so it is ended.
	/// </summary>
	public void UpdateChatSceneName(string sceneName)
	{
		bottomHudController.ClosePhoneChat();
	}

	#endregion

	#region Screens

	/// <summary>
	/// Opens hud as the one screen on top of the scene. Another open screen is closed first, and
	/// the bottom and location bars are hidden until the screen is closed.
	/// </summary>
	private void ShowHud(HudControllerBase hud)
	{
		if (currentShownHud != null && currentShownHud != hud)
		{
			HideCurrentShownHud();
		}
		if (currentShownHud == null)
		{
			restoreBottomHud = bottomHudController.gameObject.activeSelf && !bottomHudController.IsHiding;
			restoreLocationHud = locationHudController.gameObject.activeSelf && !locationHudController.IsHiding;
		}
		HideBottomHud();
		HideLocationHud();

		currentShownHud = hud;
		hud.gameObject.SetActive(true);
		hud.Initialize();
		hud.StartShowAnimation(0.5f);
	}

	public void HideCurrentShownHud()
	{
		if (currentShownHud == null)
		{
			return;
		}
		HudControllerBase hud = currentShownHud;
		currentShownHud = null;
		if (hud == feedHudController)
		{
			bottomHudController.IsShowFeed = false;
		}
		hud.HudHideAnimation(0.5f, null);
		StartCoroutine(DeactivateClosedHud(hud));

		if (restoreBottomHud)
		{
			ShowBottomHud();
		}
		if (restoreLocationHud)
		{
			ShowLocationHud();
		}
	}

	/// <summary>
	/// Switches a closed screen off once its hide animation is over, unless it was opened again.
	/// </summary>
	private IEnumerator DeactivateClosedHud(HudControllerBase hud)
	{
		yield return new WaitForSeconds(0.6f);
		if (hud != currentShownHud)
		{
			hud.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True while something covers the scene: an opened screen, the event list or a shop.
	/// </summary>
	public bool IsShowAnyHud()
	{
		return currentShownHud != null
			|| eventViewController != null
			|| (iapHudController.gameObject.activeSelf && !iapHudController.IsHiding)
			|| (gameCurrencyShopHudController.gameObject.activeSelf && !gameCurrencyShopHudController.IsHiding);
	}

	public void ShowFeedUI()
	{
		ShowHud(feedHudController);
		bottomHudController.IsShowFeed = true;
		bottomHudController.ShowNotificationFeed(false);
	}

	public void ShowGachaHud()
	{
		ShowHud(gachaHudController);
	}

	public void ShowListQuestUI()
	{
		ShowHud(questUIController);
		bottomHudController.ShowNotificationNewQuest(false);
	}

	public void ShowContactsUI()
	{
		ShowHud(contactsHudController);
		bottomHudController.ShowNotificationAddNpcContact(false);
	}

	public void ShowLeaderboardUI()
	{
		ShowHud(leaderboardController);
	}

	/// <summary>
	/// Opens the contact picker in the given mode; onClickContents gets the row the player invites.
	/// </summary>
	public void ShowInviteUI(ContactMode mode, Action<ContactsContentController> onClickContents)
	{
		ShowHud(contactsSelectorHudController);
		contactsSelectorHudController.InitDataWithMode(mode, onClickContents);
	}

	/// <summary>
	/// Opens the list of running events; a non-zero eventID scrolls it to that event.
	/// </summary>
	public void ShowEventUI(int eventID)
	{
		if (eventViewController == null)
		{
			GameObject obj = CreateObject(eventViewPrefab, popupParent, Vector3.zero);
			eventViewController = obj.GetComponent<EventViewController>();
		}
		eventViewController.ShowEventView(() => {
			Destroy(eventViewController.gameObject);
			eventViewController = null;
		});
		if (eventID != 0)
		{
			eventViewController.ShowOneEventItem(eventID);
		}
	}

	public EventDetailPopupController CreateEventDetailPopup(KwFeatureData featureData, Action onClickClose)
	{
		GameObject obj = CreateObject(eventDetailPopupPrefab, popupParent, Vector3.zero);
		EventDetailPopupController popup = obj.GetComponent<EventDetailPopupController>();
		// The event's pages sit beside its images on the image server, one page per tab.
		string pageUrl = KwServerRequest.ImageServerUrl + "/s/feature/" + featureData.Key + "/";
		popup.ShowPopupWithData(pageUrl + "play.html", pageUrl + "today.html", pageUrl + "timelimit.html", onClickClose, featureData);
		return popup;
	}

	/// <summary>
	/// Opens the gift box. Without a close callback the box destroys itself when closed.
	/// </summary>
	public GiftBoxDialogController ShowGiftBoxPopup(Action onClickClose)
	{
		GameObject obj = CreateObject(giftBoxPrefab, popupParent, Vector3.zero);
		GiftBoxDialogController giftBox = obj.GetComponent<GiftBoxDialogController>();
		if (onClickClose == null)
		{
			onClickClose = () => {
				Destroy(giftBox.gameObject);
			};
		}
		giftBox.Initialize(onClickClose);
		return giftBox;
	}

	/// <summary>
	/// Goes to the customize scene; notifications wait until it is left.
	/// </summary>
	public void OnClickCustomizationButton()
	{
		HideCurrentShownHud();
		SystemNotificationController.Instance.isInCustomize = true;
		bottomHudController.ShowNotificationPhoto(false);
		gtGameManager.StartSceneTransition("customizeScreen", null, true);
	}

	/// <summary>
	/// Goes to the shop scene; notifications wait until it is left.
	/// </summary>
	public void OnClickShopButton()
	{
		HideCurrentShownHud();
		SystemNotificationController.Instance.isInShop = true;
		bottomHudController.ShowNotificationShop(false);
		gtGameManager.StartSceneTransition("shopScene", null, true);
	}

	/// <summary>
	/// Leaving the customize or shop scene: notifications may show again and the bottom bar the
	/// shop hid comes back.
	/// </summary>
	public void CloseCustomizeShopScene()
	{
		SystemNotificationController.Instance.isInCustomize = false;
		SystemNotificationController.Instance.isInShop = false;
		ShowBottomHud();
	}

	/// <summary>
	/// Opens the diamond shop. With keepCurrentHud false the open screen is closed first;
	/// otherwise the shop opens over it.
	/// </summary>
	public void OnClickAddDiamondButton(bool keepCurrentHud)
	{
		if (!keepCurrentHud)
		{
			HideCurrentShownHud();
		}
		iapHudController.ShowDiamondShop();
	}

	public void OnClickAddEnergyButton()
	{
		gameCurrencyShopHudController.ShowShop("energy");
	}

	public void OnClickAddCashButton()
	{
		gameCurrencyShopHudController.ShowShop("cash");
	}

	#endregion

	#region Mini-game

	public void ShowMiniGameHud()
	{
		miniGameHudController.gameObject.SetActive(true);
		miniGameHudController.StartShowAnimation(0.5f);
	}

	/// <summary>
	/// Lets the progress icons catch up (to full on a perfect clear), holds them a moment, then
	/// slides the mini-game bar out. Run as a coroutine.
	/// </summary>
	public IEnumerator HideMiniGameHud(bool isPerfect)
	{
		if (isPerfect)
		{
			miniGameHudController.UpdateProgress(1f);
		}
		float waited = 0f;
		while (miniGameHudController.gameObject.activeInHierarchy && miniGameHudController.UpdateProgressImage() && waited < 2f)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		miniGameHudController.StartHideAnimation(0.5f);
	}

	/// <summary>
	/// Plays the start screen of a project over the HUD; the screen fades and destroys itself.
	/// </summary>
	public void GenerateProjectStartScreen()
	{
		CreateObject(projectStartScreenPrefab, popupParent, Vector3.zero);
	}

	/// <summary>
	/// Fills a new clear popup, kept hidden until ShowMinigameClearPopup. A popup filled earlier
	/// and never shown is dropped.
	/// </summary>
	public void SetMinigameClearData(string minigameTitle, uint span, int progress, int maxProgress, List<Dictionary<object, object>> rewards, string type)
	{
		if (questClearPopup != null)
		{
			Destroy(questClearPopup.gameObject);
		}
		GameObject obj = CreateObject(questClearPopupPrefab, popupParent, Vector3.zero);
		questClearPopup = obj.GetComponent<QuestClearPopupController>();
		questClearPopup.SetData(minigameTitle, span, progress, maxProgress, rewards, type);
		obj.SetActive(false);
	}

	/// <summary>
	/// Shows the clear popup filled by SetMinigameClearData; onClickOK runs once it is closed. With
	/// no data set, onClickOK runs at once.
	/// </summary>
	public void ShowMinigameClearPopup(Action onClickOK)
	{
		if (questClearPopup == null)
		{
			if (onClickOK != null)
			{
				onClickOK();
			}
			return;
		}
		QuestClearPopupController popup = questClearPopup;
		popup.gameObject.SetActive(true);
		popup.ShowMinigameClearPopup(() => {
			if (questClearPopup == popup)
			{
				questClearPopup = null;
			}
			Destroy(popup.gameObject);
			if (onClickOK != null)
			{
				onClickOK();
			}
		});
	}

	/// <summary>
	/// A quest whose goals are all met waits in the quest panels (QuestUIManager.GetNextCompletedQuest) until
	/// no popup is up and no one is talking; then its clear popup shows its rewards, and closing it collects them
	/// (QuestDataManager.CollectQuest reports the quest's end to the server).
	/// </summary>
	private void Update()
	{
		if (questClearPopup != null || KwGameManager.GetInstance() == null || KwGameManager.GetInstance().IsCharacterTalking || !pellaNo.Objects.gtSingleton<QuestUIManager>.Exists())
		{
			return;
		}
		ActiveQuest quest = pellaNo.Objects.gtSingleton<QuestUIManager>.Instance.GetNextCompletedQuest();
		if (quest == null)
		{
			return;
		}
		List<Dictionary<object, object>> rewards = new List<Dictionary<object, object>>();
		foreach (QuestRewardData reward in quest.linkedQuest.successOutcome.outcomeRewards)
		{
			rewards.Add(new Dictionary<object, object> { { "name", reward.rewardId }, { "amount", reward.rewardAmount } });
		}
		SetMinigameClearData(quest.linkedQuest.questName, 0, 1, 1, rewards, "quest");
		ShowMinigameClearPopup(() => pellaNo.Objects.gtSingleton<QuestDataManager>.Instance.CollectQuest(quest.idHash));
	}

	/// <summary>
	/// Shows the result of an event project the server sent back. SetData leaves no event key when
	/// no result was waited for, and then nothing is shown.
	/// </summary>
	public void SetEventClearPopupData(Dictionary<string, object> data)
	{
		if (eventClearPopup == null)
		{
			GameObject obj = CreateObject(eventClearPopupPrefab, popupParent, Vector3.zero);
			eventClearPopup = obj.GetComponent<EventClearPopupController>();
		}
		EventClearPopupController popup = eventClearPopup;
		popup.SetData(data);
		if (string.IsNullOrEmpty(popup.GetEventKey()))
		{
			eventClearPopup = null;
			Destroy(popup.gameObject);
			return;
		}
		popup.ShowMinigameClearPopup(() => {
			if (eventClearPopup == popup)
			{
				eventClearPopup = null;
			}
			Destroy(popup.gameObject);
		});
	}

	#endregion

	#region Notifications and tutorials

	public void ShowGameNotification(GameNotificationContent content, Action onFinish)
	{
		gameNotificationController.ShowGameNotification(content.notificationType, content, onFinish);
	}

	/// <summary>
	/// Queues the alerts for what the new level unlocks in the shop and the photo studio, then
	/// shows the queue if nothing else owns the screen.
	/// </summary>
	public void CheckSystemNotification(int level)
	{
		SystemNotificationController notification = SystemNotificationController.Instance;

		bool isNewShopItem = false;
		foreach (string itemType in new string[] { ItemType.Avatar, ItemType.Interior })
		{
			Dictionary<int, KwShopItemData> shopData = KwMasterData.GetLstShopData(itemType);
			if (shopData == null)
			{
				continue;
			}
			foreach (KwShopItemData item in shopData.Values)
			{
				if (item.Level == level)
				{
					isNewShopItem = true;
					break;
				}
			}
		}
		if (isNewShopItem)
		{
			SystemNotificationData data = new SystemNotificationData();
			data.TypeNotification = SystemNotificationType.Shop;
			data.Title = "ショップに新しいアイテムが入荷しました";
			data.Content = string.Empty;
			notification.queueNotification.Enqueue(data);
		}

		if (KwMasterData.LstPhotoBoothData != null)
		{
			foreach (KwPhotoBoothData photoBooth in KwMasterData.LstPhotoBoothData.Values)
			{
				if (photoBooth.Level == level)
				{
					SystemNotificationData data = new SystemNotificationData();
					data.TypeNotification = SystemNotificationType.Photobooth;
					data.Title = "フォトスタジオに新しいアイテムが追加されました";
					data.Content = string.Empty;
					notification.queueNotification.Enqueue(data);
					break;
				}
			}
		}

		if (notification.CheckShowNotifi())
		{
			notification.ShowNotification();
		}
	}

	/// <summary>
	/// Queues the alert that an NPC joined the contacts and shows it if nothing else owns the
	/// screen.
	/// </summary>
	public void AddNewContactNotification(int npcId)
	{
		KwNPCData npc = KwMasterData.GetNPCDataById(npcId);
		SystemNotificationData data = new SystemNotificationData();
		data.TypeNotification = SystemNotificationType.AddContactDone;
		data.Title = "コンタクトに追加されました";
		data.Content = npc != null ? npc.Name : string.Empty;

		SystemNotificationController notification = SystemNotificationController.Instance;
		notification.queueNotification.Enqueue(data);
		if (notification.CheckShowNotifi())
		{
			notification.ShowNotification();
		}
	}

	/// <summary>
	/// After openDelay seconds, spotlights the object at the path targetName. unlockFunName, when
	/// given, is sent to the HUD first so the highlighted button is usable; a non-zero clearTween
	/// stops the target's tweens so it stands still under the light.
	/// </summary>
	public void InitializeSpotLight(string targetName, float openDelay, string unlockFunName, int clearTween)
	{
		StartCoroutine(InitializeSpotLightRoutine(targetName, openDelay, unlockFunName, clearTween));
	}

	private IEnumerator InitializeSpotLightRoutine(string targetName, float openDelay, string unlockFunName, int clearTween)
	{
		if (openDelay > 0f)
		{
			yield return new WaitForSeconds(openDelay);
		}
		if (!string.IsNullOrEmpty(unlockFunName))
		{
			BroadcastMessage(unlockFunName, SendMessageOptions.DontRequireReceiver);
		}
		if (clearTween != 0)
		{
			GameObject target = GameObject.Find(targetName);
			if (target != null)
			{
				iTween.Stop(target);
			}
		}
		spotLightController.InitializeWithName(targetName, spotLightScale);
	}

	public void StartHideSpotLight()
	{
		spotLightController.StartClosing();
	}

	public void ShowDirectiveTutorialByType(DirectiveTutorialType type)
	{
		// None has no tutorial page.
		if (type == DirectiveTutorialType.None)
		{
			return;
		}
		// Run on the HUD: the dialog stays inactive until the page has loaded and it shows itself.
		StartCoroutine(directiveTutorialDialog.Initailzie(type));
	}

	public void ShowDirectiveTutorialByURL(string url, string title)
	{
		StartCoroutine(directiveTutorialDialog.InitializeWithURL(url, title));
	}

	#endregion

	#region Dialogs

	/// <summary>
	/// Shows dialog with setup applied, at once when it is free, otherwise after the requests
	/// before it have been closed.
	/// </summary>
	private void OpenDialog(ModalDialogController dialog, Action setup)
	{
		Queue<Action> queue;
		if (!dialogQueues.TryGetValue(dialog, out queue))
		{
			queue = new Queue<Action>();
			dialogQueues.Add(dialog, queue);
		}
		queue.Enqueue(setup);
		if (!drainingDialogs.Contains(dialog))
		{
			StartCoroutine(OpenQueuedDialogs(dialog, queue));
		}
	}

	private IEnumerator OpenQueuedDialogs(ModalDialogController dialog, Queue<Action> queue)
	{
		drainingDialogs.Add(dialog);
		while (queue.Count > 0)
		{
			Action setup = queue.Dequeue();
			dialog.gameObject.SetActive(true);
			setup();
			dialog.ShowDialog();
			// The dialog is free again once its hide animation has closed it.
			while (dialog.parentObject.activeSelf)
			{
				yield return null;
			}
		}
		dialog.gameObject.SetActive(false);
		drainingDialogs.Remove(dialog);
	}

	public void ShowModalDialog(string title, string message, ModalDialogController.ButtonClicked okButtonCallback, object callbackData, string okButtonText)
	{
		OpenDialog(modalDialog, () => {
			modalDialog.SetupDialog(title, message, okButtonText, okButtonCallback, callbackData, ModalDialogButtonType.OK, string.Empty, null);
		});
	}

	public void ShowYesNoModalDialog(string title, string message, ModalDialogController.ButtonClicked okButtonCallback, object callbackData, ModalDialogController.ButtonClicked cancelButtonCallback, string okButtonText, string cancelButtonText)
	{
		OpenDialog(yesNoModalDialog, () => {
			yesNoModalDialog.SetupDialog(title, message, okButtonText, okButtonCallback, callbackData, ModalDialogButtonType.OKCancel, cancelButtonText, cancelButtonCallback);
		});
	}

	/// <summary>
	/// Asks whether to buy diamonds; diamondNumber is shown under the message.
	/// </summary>
	public void ShowDiamondLackModalDialog(int diamondNumber, string message, ModalDialogController.ButtonClicked okButtonCallback, object callbackData, ModalDialogController.ButtonClicked cancelButtonCallback, string okButtonText, string cancelButtonText)
	{
		OpenDialog(diamondLackModalDialog, () => {
			diamondLackModalDialog.SetupDialog("ダイヤ不足", message + "\n\nダイヤ × " + diamondNumber, okButtonText, okButtonCallback, callbackData, ModalDialogButtonType.OKCancel, cancelButtonText, cancelButtonCallback);
		});
	}

	/// <summary>
	/// Offers to exchange diamonds for the missing coins. onExchangeSuccess runs after the
	/// exchange; the OK callback runs when the dialog's OK button closes it.
	/// </summary>
	public void ShowCoinExchangeModalDialog(int cashNumber, int diamondNumber, int extraDiamondNumber, ModalDialogController.ButtonClicked onExchangeSuccess, ModalDialogController.ButtonClicked okButtonCallback, object callbackData, ModalDialogController.ButtonClicked cancelButtonCallback, string okButtonText, string cancelButtonText)
	{
		OpenDialog(coinExchangeModalDialog, () => {
			coinExchangeModalDialog.SetupDialog("コイン不足", "コインが不足しています\nダイヤをコインに交換しますか？", okButtonText, okButtonCallback, callbackData, ModalDialogButtonType.OKCancel, cancelButtonText, cancelButtonCallback);
			coinExchangeModalDialog.SetDialogData(cashNumber, diamondNumber, extraDiamondNumber, onExchangeSuccess);
		});
	}

	public void ShowMoneyThreeSelectModalDialog(int cashNumber, int diamondNumber, string title, string message, ModalDialogButtonType buttonType, ModalDialogController.ButtonClicked okButtonCallback, object callbackData, ModalDialogController.ButtonClicked cancelButtonCallback, ModalDialogController.ButtonClicked thirdButtonCallback, string okButtonText, string cancelButtonText, string thirdButtonText)
	{
		OpenDialog(moneyThreeSelectModalDialog, () => {
			moneyThreeSelectModalDialog.SetupDialog(title, message, okButtonText, okButtonCallback, callbackData, buttonType, cancelButtonText, cancelButtonCallback);
			moneyThreeSelectModalDialog.SetCoinNumber(cashNumber, diamondNumber);
			moneyThreeSelectModalDialog.SetThirdButton(thirdButtonCallback, thirdButtonText);
		});
	}

	/// <summary>
	/// Asks for the birth year and month; InputBirthYear and InputBirthMonth hold the answer. With
	/// no cancel callback the dialog has only its OK button.
	/// </summary>
	public void ShowInputUserBirthdayDialog(ModalDialogController.ButtonClicked okButtonCallback, ModalDialogController.ButtonClicked cancelButtonCallback, object callbackData = null)
	{
		OpenDialog(inputUserBirthdayDialog, () => {
			inputUserBirthdayDialog.SetupBirthdayDialog(okButtonCallback, cancelButtonCallback, callbackData);
		});
	}

	/// <summary>
	/// Asks for a new player name and saves it on the server. The first naming (isFirstTime) cannot
	/// be cancelled.
	/// </summary>
	public void ShowInputUserNameDialog(bool isFirstTime, Action<string> onSuccess, Action onCancel)
	{
		inputUserNameDialog.Show(isFirstTime, onSuccess, onCancel);
	}

	public void ShowErrorMsgDialog(KwServerResponse response, ModalDialogController.ButtonClicked okButtonCallback = null)
	{
		string message = "通信エラーが発生しました";
		if (response != null)
		{
			string reason = Convert.ToString(response.Reason);
			if (!string.IsNullOrEmpty(reason))
			{
				message += "\n" + reason;
			}
			message += "\n(エラーコード：" + response.HttpCode + "-" + response.ErrorCode + ")";
		}
		ShowModalDialog("エラー", message, okButtonCallback, null, "はい");
	}

	public void ShowExceptionMsgDialog(Exception exception, ModalDialogController.ButtonClicked okButtonCallback = null)
	{
		string message = "通信エラーが発生しました";
		if (exception != null)
		{
			message += "\n" + exception.Message;
		}
		ShowModalDialog("エラー", message, okButtonCallback, null, "はい");
	}

	public void ShowLoadingDialog(string title, string message)
	{
		loadingDialog.gameObject.SetActive(true);
		loadingDialog.SetupLoadingDialog(title, message);
		loadingDialog.ShowDialog();
	}

	public void HideLoadingDialog()
	{
		loadingDialog.HideDialog();
		StartCoroutine(DeactivateLoadingDialog());
	}

	private IEnumerator DeactivateLoadingDialog()
	{
		while (loadingDialog.parentObject.activeSelf)
		{
			yield return null;
		}
		loadingDialog.gameObject.SetActive(false);
	}

	#endregion
}
