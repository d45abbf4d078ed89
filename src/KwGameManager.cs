/*
 * Central game controller that holds player balances, avatar and canvas pools and the startup,
 * scene-change and dialog flows. Balances are read and written either on PlayerInfo or in
 * amountDictionary, depending on the currency name. Scene changes run through PreSceneChange, then
 * PostSceneChange, then FinishSceneTransition. Around them, pooled avatars are parked, one-shot
 * callbacks run, save data is updated and the HUD, audio and random passers-by are refreshed.
 * Static caches and closeStatus are shared by all callers. Awake must register the single instance
 * before GetInstance, BeginCoroutine or the avatar caches are used.
 */
using pellaNo;
using pellaNo.Manager;
using pellaNo.Rendering;
using pellaNo.Objects;
using pellaNo.Web;
using pellaNo.gtDebug;
using pellaNo.UI;

using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;


/// <summary>
/// Runs in the editor too, so OnFirstTimeStartup returns early unless Application.isPlaying is
/// true.
/// </summary>
[ExecuteInEditMode]
public class KwGameManager : gtGameManager
{
	/// <summary>
	/// Copied to the main camera's culling mask at first startup and again after every finished
	/// scene transition.
	/// </summary>
	public LayerMask mainCameraLayerMask;
	/// <summary>
	/// The surviving instance's Awake forces this to false, whatever the inspector holds.
	/// </summary>
	public bool useInternalResource = true;
	public KwPlayerDataModel PlayerInfo;
	/// <summary>
	/// Shared status read for stop_spending, has_boot_message, enable_refund and boot_message. It
	/// is never assigned in this class.
	/// </summary>
	public static CloseStatus closeStatus;

	public bool IsCharacterTalking = false;
	/// <summary>
	/// Each name is hashed once, at type initialization, with gtHelpers.Hash.
	/// </summary>
	public readonly static int CommandName_RestVar = gtHelpers.Hash("reset_var");
	public readonly static int CommandName_AddThreshold = gtHelpers.Hash("add_threshold");
	public readonly static int CommandName_AddRole = gtHelpers.Hash("add_role");
	public readonly static int CommandName_AddPrefix = gtHelpers.Hash("add_prefix");

	public float realResolutionWidth;
	public float realResolutionHeight;

	/// <summary>
	/// The cash, xp, diamond and energy entries are shadowed: GetPlayerAmount, SetPlayerAmount,
	/// CheckCost and SpendCost route those names to PlayerInfo. Through them, only keys such as
	/// project and friendship are read here.
	/// </summary>
	public Dictionary<string, int> amountDictionary = new Dictionary<string, int> {
		{"cash", 1000},
		{"xp", 0},
		{"diamond", 1000},
		{"project", 1000},
		{"energy", 1000},
		{"friendship", 1000}
	};

	public int playerMaxEnergy = 20;

	/// <summary>
	/// Casts the base class's instance field, which is separate from sharedInstance returned by
	/// GetInstance.
	/// </summary>
	public static KwGameManager Instance
	{
		get { return (KwGameManager)instance; }
	}

	public int playerProjectAmount
	{
		get { return amountDictionary["project"]; }
		set { amountDictionary["project"] = value; }
	}

	/// <summary>
	/// Four names map to PlayerInfo fields, other known keys come from amountDictionary and unknown
	/// names give 0. For example, friendship returns 1000 until it is set.
	/// </summary>
	public int GetPlayerAmount(string amountType)
	{
		if(amountType == "cash")
			return PlayerInfo.Coin;
		if(amountType == "diamond")
			return PlayerInfo.Diamond;
		if(amountType == "xp")
			return PlayerInfo.XP;
		if(amountType == "energy")
			return PlayerInfo.Vitality;
		if(amountDictionary.ContainsKey(amountType))
			return amountDictionary[amountType];
		return 0;
	}

	/// <summary>
	/// An unknown name is ignored, so no new key is ever added to amountDictionary.
	/// </summary>
	public void SetPlayerAmount(string amountType, int value)
	{
		if(amountType == "cash")
			PlayerInfo.Coin = value;
		else if(amountType == "diamond")
			PlayerInfo.Diamond = value;
		else if(amountType == "xp")
			PlayerInfo.XP = value;
		else if(amountType == "energy")
			PlayerInfo.Vitality = value;
		else if(amountDictionary.ContainsKey(amountType)) 
			amountDictionary[amountType] = value;
	}

	// add your memember variable here
	[SerializeField]
	private GameObject player_AvatarPrefab;

	/// <summary>
	/// Avatar prefabs whose FlashScene data is filled by the Set*PrefabBytes methods and cleared in
	/// OnDestroy.
	/// </summary>
	[SerializeField]
	private GameObject female_AvatarPrefab;

	[SerializeField]
	private GameObject male_AvatarPrefab;

	// For deserialize avatar bytes from server
	public GameObject Player_AvatarPrefab
	{
		get { return player_AvatarPrefab; }
	}

	public GameObject Female_AvatarPrefab
	{
		get { return female_AvatarPrefab; }
	}

	public GameObject Male_AvatarPrefab
	{
		get { return male_AvatarPrefab; }
	}

	/// <summary>
	/// Pool of task canvases. GetCanvasCache hands out the first inactive one, and
	/// EscapeTaskCanvasCache deactivates them and moves them back under the manager.
	/// </summary>
	public static List<gtCanvas> taskCanvasCache = new List<gtCanvas>();
	/// <summary>
	/// Static avatar instances that outlive any one manager object. Gender NPCs are pooled two per
	/// gender by GetNPCCache.
	/// </summary>
	private static GameObject playerAvatarCache = null;
	private static GameObject npcAvatarCache = null;
	private static GameObject maleNPCCache = null;
	private static GameObject maleNPCCache2 = null;
	private static GameObject femaleNPCCache = null;
	private static GameObject femaleNPCCache2 = null;

	public GameObject PlayerAvatarObject
	{
		get { return playerAvatarCache; }
	}

	public GameObject NPCAvatarObject
	{
		get { return npcAvatarCache; }
	}

	public GameObject MaleNPCCache
	{
		get { return maleNPCCache; }
	}

	public GameObject MaleNPCCache2
	{
		get { return maleNPCCache2; }
	}

	public GameObject FemaleNPCCache
	{
		get { return femaleNPCCache; }
	}

	public GameObject FemaleNPCCache2
	{
		get { return femaleNPCCache2; }
	}

	[SerializeField]
	public DebugMenu debugMenu = null;
	/// <summary>
	/// Live copy of the debugMenu prefab, created once in debug builds.
	/// </summary>
	private DebugMenu debugMenuObject = null;

	[SerializeField]
	public LoadingUIController loadingUI = null;
	/// <summary>
	/// Live copy of the loadingUI prefab. The Show* loading methods use it without a null check, so
	/// InitializeLoadingUI must have run first.
	/// </summary>
	private LoadingUIController loadingUIObject = null;

	[SerializeField]
	private ModalDialogController modalDialog = null;
	[SerializeField]
	private RefundCanvasController refundCanvasController;

	public ExtraMotionAvatarList[] extraAvatarList;

	public static int MasterVersion = -1;
	private static KwGameManager sharedInstance;

	public string debugSceneNameCache = string.Empty;

	/// <summary>
	/// Registered with the serialization manager at startup. previousLocation feeds
	/// LoadPreviousLocation, and userName is copied into the variable table on load.
	/// </summary>
	[System.Serializable]
	private class SSaveData
	{
		public string lastLocation;
		public string previousLocation;
		public string userName;
	}

	private SSaveData saveData;
	private ExampleDebugCommandManager debugCommandManager;
	/// <summary>
	/// One-shot callbacks: each runs on the next PreSceneChange or PostSceneChange and is then
	/// cleared. A second Init call before that replaces the first.
	/// </summary>
	private System.Action preSceneChangeAction;
	private System.Action postSceneChangeAction;

	/// <summary>
	/// Consumed by the next PostSceneChange, which shows the project start screen and resets the
	/// flag.
	/// </summary>
	public bool reservedShowMiniGameStartEffect;

	public static bool enableRefundDiamond = false;

	public bool sendActionByStep = false;

	/// <summary>
	/// A second manager destroys its own GameObject before running base.Awake. Only the first one
	/// registers as sharedInstance.
	/// </summary>
	void Awake()
	{
		if (sharedInstance != null) {
			Destroy(gameObject);
		} 
		else {
			base.Awake();
			sharedInstance = this;

			IsCharacterTalking = false;
			useInternalResource = false;
		}
	}

	public static KwGameManager GetInstance()
	{
		return sharedInstance;
	}

	private string GetHostUrl()
	{
		return Debug.isDebugBuild ? gtStaticComponent<gtNetworkManager>.Instance.debugServer.hostServer : gtStaticComponent<gtNetworkManager>.Instance.liveServer.hostServer;
	}

	private TriageResult triageCb(gtMessengerClient client, pellaNo.Web.gtMessage message)
	{
		return TriageResult.Handle;
	}

	public DebugHud GetDebugHudObject()
	{
		return debugHudObject;
	}

	/// <summary>
	/// Polled every OnUpdate in debug builds only. While four touches or D and B are held,
	/// SwitchMenu is called again on each frame.
	/// </summary>
	public void CheckDebugMenuSwitch()
	{
		if (Debug.isDebugBuild)
		{
			if (Input.touchCount >= 4 || (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.B)))
			{
				if (debugMenuObject)
					debugMenuObject.SwitchMenu();
			}
		}
	}

	/// <summary>
	/// Clearing constrainX on the main camera's SceneCamera frees its horizontal movement;
	/// DisableMoveSceneCamera sets it back.
	/// </summary>
	public void EnableMoveSceneCamera()
	{
		if(Camera.main != null)
		{
			SceneCamera sceneCamera = Camera.main.GetComponent<SceneCamera>();
			if(sceneCamera != null) sceneCamera.constrainX = false;
		}
	}

	public void DisableMoveSceneCamera()
	{
		if(Camera.main != null)
		{
			SceneCamera sceneCamera = Camera.main.GetComponent<SceneCamera>();
			if(sceneCamera != null) sceneCamera.constrainX = true;
		}
	}

	/// <summary>
	/// Hashes each name in currencyTypes on every call and compares it with costType. On no match
	/// it logs a warning and returns an empty string, which the callers treat as a failure.
	/// </summary>
	private string FindCostStringFromCurrencyTypes(int costType)
	{
		foreach(string currencyType in currencyTypes)
		{
			if(costType == gtHelpers.Hash(currencyType))
				return currencyType;
		}
		gtLogger.LogWarning("Can't find a matching cost type!");
		return string.Empty;
	}

	/// <summary>
	/// Reads the current balance the same way GetPlayerAmount does and succeeds when the remainder
	/// is zero or more. For example, Vitality 5 with amount 5 passes, but 3 with amount 5 fails. A
	/// shortfall of energy or cash also opens a dialog, while other currencies just return false.
	/// </summary>
	public override bool CheckCost(int costType, int amount)
	{
		string stringType = FindCostStringFromCurrencyTypes(costType);
		if(string.IsNullOrEmpty(stringType))
			return false;
		
		int originAmount = 0;

		if(stringType == "cash") {
			originAmount = PlayerInfo.Coin;
		} else if(stringType == "diamond") {
			originAmount = PlayerInfo.Diamond;
		} else if(stringType == "xp") {
			originAmount = PlayerInfo.XP;
		} else if (stringType == "energy") {
			originAmount = PlayerInfo.Vitality;
		} else {
			originAmount = amountDictionary[stringType];
		}

		if(originAmount - amount < 0) {
			if(stringType == "energy") {
				// When closeStatus.stop_spending is set, the player only gets an OK notice instead
				// of the offer to buy more energy.
				if(!KwGameManager.closeStatus.stop_spending) {
					string title = "確認";
					string message = "体力が不足しています。追加しますか？";
					HudController.GetInstance().ShowYesNoModalDialog(title, message, OnClickGetEnergy, null, null, "はい", "いいえ");
				} else {
					string title = "体力不足";
					string message = "体力が不足しています。";
					HudController.GetInstance().ShowModalDialog(title, message, null, null, "はい");
				}
			} else if(stringType == "cash") {
				string title = "確認";
				string message = "コインが不足しています。追加しますか？";
				HudController.GetInstance().ShowYesNoModalDialog(title, message, data => {
					HudController.GetInstance().OnClickAddCashButton();
				}, null, null, "はい", "いいえ");
			}

			return false;
		}

		return true;
	}

	private void OnClickGetEnergy(System.Object data)
	{
		HudController.GetInstance().OnClickAddEnergyButton();
	}

	/// <summary>
	/// Subtracts without checking the balance, so callers are expected to call CheckCost first.
	/// </summary>
	public override void SpendCost(int costType, int amount)
	{
		string stringType = FindCostStringFromCurrencyTypes(costType);
		if(string.IsNullOrEmpty(stringType))
			return;

		if(stringType == "cash")
			PlayerInfo.Coin -= amount;
		else if(stringType == "diamond")
			PlayerInfo.Diamond -= amount;
		else if(stringType == "xp")
			PlayerInfo.XP -= amount;
		else if (stringType == "energy")
			PlayerInfo.Vitality -= amount;
		else
			amountDictionary[stringType] -= amount;
	}

	void InitializeDeviceReoslution()
	{
	}

	public override void HandledGameEvent(QuestEventData eventData)
	{
		KwQuestEventHandler.QuestEvent(eventData);
	}

	/// <summary>
	/// When play starts from a scene other than loadscene, and its name lacks Debug, that scene
	/// name is kept in debugSceneNameCache and loadscene is requested. The rest of the setup below
	/// still runs in this same call.
	/// </summary>
	protected override void OnFirstTimeStartup()
	{
		gtLogger.Log("Build 8/31 23:35");
		if (!Application.isPlaying)
			return;

		realResolutionWidth = Screen.width;
		realResolutionHeight = Screen.height;

		if (Application.loadedLevelName != "loadscene" && !Application.loadedLevelName.Contains("Debug")) {
			debugSceneNameCache = Application.loadedLevelName;
			Application.LoadLevel("loadscene");
		}

		debugCommandManager = new ExampleDebugCommandManager();
		debugCommandManager.Initialize();

		base.OnFirstTimeStartup();

		// Applied through Instance, so the base class's instance must already be set by
		// base.OnFirstTimeStartup above.
		Camera.main.cullingMask = (int)Instance.mainCameraLayerMask;

		Resolution resolution = DeviceType.GetDeviceResolution();

		Screen.SetResolution(resolution.width, resolution.height, true);


		if (gtStaticComponent<gtCommandBufferManager>.Exists())
		{
			// Bind the KwGame command buffer controller with the command buffer manager
			gtStaticComponent<gtCommandBufferManager>.Instance.SetController<GameCommandBufferController>();
		}

		// Start chat manager
		gtSingleton<ChatDataManager>.Create();
		gtSingleton<KwChatUIManager>.Create();

		if (gtStaticComponent<gtSerializationManager>.Exists())
		{
			// Fills saveData from storage. A stored user name is written into player_guygirl only
			// when it is non-empty.
			gtStaticComponent<gtSerializationManager>.Instance.RegisterSerializedData ("GMSD", "game_manager", 1, out saveData);
			if (!string.IsNullOrEmpty(saveData.userName)) {
				gtVariableTable.SetString("player_guygirl", saveData.userName);
			}
		}

		// Make the debug menu
		if (!Debug.isDebugBuild)
		{
			debugMenu = null;
		}
		else if (debugMenuObject == null && debugMenu != null)
		{
			debugMenuObject = Instantiate(debugMenu);
			debugMenuObject.transform.SetParent(transform);

			DontDestroyOnLoad(debugMenuObject);
		}

		AsatPlugin.iOSAccessCode = "YOUR_ASAT_ACCESS_CODE";
		AsatPlugin.iOSiAd = true;
		AsatPlugin.sandbox = false;
		AsatPlugin.Track ();

		InitializeLoadingUI();
	}

	// This method is like "OnLevelChange"
	protected override void OnStart()
	{
		base.OnStart();

		if(gtStaticComponent<gtTaskManager>.Exists())
		{
			// Starts the quest task category each time the base class calls OnStart.
			gtStaticComponent<gtTaskManager>.Instance.StartCategory(TaskTypes.Quest, gtHelpers.Hash("quest_task"), int.MaxValue);
		}
	}

	protected override void OnUpdate(bool isLoading)
	{
		base.OnUpdate(isLoading);

		// Ticked every frame without an Exists check, unlike OnStart, so the task manager must
		// exist by the first update.
		gtStaticComponent<gtTaskManager>.Instance.Update();
		gtSingleton<QuestDataManager>.Instance.CheckQuestExpiries();
		CheckDebugMenuSwitch();
	}

	/// <summary>
	/// Saves at once on every call, whatever forceNextUpdate is, and only logs a warning when the
	/// result is not OPERATION_COMPLETE.
	/// </summary>
	public override void MarkForSave(bool forceNextUpdate = false)
	{
		if (gtStaticComponent<gtSerializationManager>.Instance.Save () != SerializationManagerResult.OPERATION_COMPLETE) {
			UnityEngine.Debug.LogWarning ("Failed to save");
		}
	}

	/// <summary>
	/// A restart always goes back to loadscene.
	/// </summary>
	protected override string OnRestart(bool destroyObject)
	{
		return "loadscene";
	}

	/// <summary>
	/// Writes onto the prefab asset referenced in the inspector, not onto any cached instance.
	/// </summary>
	public void SetPlayerPrefabBytes(byte[] bytes)
	{
		player_AvatarPrefab.GetComponent<FlashScene>().dataBytes = new byte[0];
		player_AvatarPrefab.GetComponent<FlashScene>().dataBytes = bytes;
	}

	public void SetFemalebasePrefabBytes(byte[] bytes)
	{
		female_AvatarPrefab.GetComponent<FlashScene>().dataBytes = new byte[0];
		female_AvatarPrefab.GetComponent<FlashScene>().dataBytes = bytes;
	}

	public void SetMalebasePrefabBytes(byte[] bytes)
	{
		male_AvatarPrefab.GetComponent<FlashScene>().dataBytes = new byte[0];
		male_AvatarPrefab.GetComponent<FlashScene>().dataBytes = bytes;
	}

	/// <summary>
	/// Only the registered instance clears the FlashScene data on the shared prefabs. Duplicates
	/// destroyed in Awake therefore leave it in place.
	/// </summary>
	private void OnDestroy()
	{
		if(sharedInstance == this)
		{
			player_AvatarPrefab.GetComponent<FlashScene>().DataBytes = new byte[0];
			female_AvatarPrefab.GetComponent<FlashScene>().DataBytes = new byte[0];
			male_AvatarPrefab.GetComponent<FlashScene>().DataBytes = new byte[0];

			foreach(var avatar in extraAvatarList)
			{
				avatar.obj.GetComponent<FlashScene>().DataBytes = new byte[0];
			}
		}
	}

	/// <summary>
	/// isFriendPrefab is set on the prefab before it is cloned, so the copy starts as a non-friend
	/// avatar. GetFriendAvatarCache later flips the same prefab flag to true. The clone is then
	/// parked inactive under the manager, and the coroutine yields once.
	/// </summary>
	public IEnumerator InitializeAvatarCache()
	{
		player_AvatarPrefab.GetComponent<PlayerAvatarController>().isFriendPrefab = false;
		playerAvatarCache = Instantiate(player_AvatarPrefab);
		DontDestroyOnLoad(playerAvatarCache);

		EscapeAvatarCache();

		yield return 0;
	}

	private void EscapeTaskCanvasCache()
	{
		foreach(gtCanvas canvas in taskCanvasCache)
		{
			iTween[] tweens = canvas.GetComponentsInChildren<iTween> ();
			foreach (iTween tween in tweens) {
				Destroy (tween);
			}
			canvas.gameObject.SetActive(false);
			canvas.gameObject.transform.SetParent(transform);
		}
	}

	/// <summary>
	/// Moves every existing cached avatar under the manager and deactivates it, which returns the
	/// pooled objects to an unused state before a scene change.
	/// </summary>
	private void EscapeAvatarCache()
	{
		if (PlayerAvatarObject != null) {
			PlayerAvatarObject.transform.SetParent (transform);
			PlayerAvatarObject.SetActive (false);
		}

		if (NPCAvatarObject != null) {
			KwChatWindow chatWindow = NPCAvatarObject.GetComponentInChildren<KwChatWindow>();
			// Unlocks the NPC chat window and removes its onCompleteClose handler before closing
			// it.
			if (chatWindow != null) {
				chatWindow.Lock = false;
				chatWindow.ChatWindow.onCompleteClose = null;
				chatWindow.Close();
			}
			
			NPCAvatarObject.transform.SetParent (transform);
			NPCAvatarObject.gameObject.SetActive (false);
		}

		if (FemaleNPCCache != null) {
			FemaleNPCCache.transform.SetParent (transform);
			FemaleNPCCache.gameObject.SetActive (false);
		}

		if (FemaleNPCCache2 != null) {
			FemaleNPCCache2.transform.SetParent (transform);
			FemaleNPCCache2.gameObject.SetActive (false);
		}

		if (MaleNPCCache != null) {
			MaleNPCCache.transform.SetParent (transform);
			MaleNPCCache.gameObject.SetActive (false);
		}

		if (MaleNPCCache2 != null) {
			MaleNPCCache2.transform.SetParent (transform);
			MaleNPCCache2.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Up to two inactive avatars per gender are created on demand and kept across loads, and the
	/// first inactive one is returned. The result is still inactive, so a caller must activate it
	/// to claim it. Otherwise the next call returns the same object. With both copies active the
	/// result is null.
	/// </summary>
	public GameObject GetNPCCache(bool isFemaleAvatar)
	{
		if(isFemaleAvatar)
		{
			if(FemaleNPCCache == null)
			{
				femaleNPCCache = Instantiate(female_AvatarPrefab);
				femaleNPCCache.gameObject.SetActive(false);

				DontDestroyOnLoad(femaleNPCCache);
			}
			if(!FemaleNPCCache.activeSelf)
				return FemaleNPCCache;

			if(FemaleNPCCache2 == null)
			{
				femaleNPCCache2 = Instantiate(female_AvatarPrefab);
				femaleNPCCache2.gameObject.SetActive(false);

				DontDestroyOnLoad(femaleNPCCache2);
			}
			if(!FemaleNPCCache2.activeSelf)
				return FemaleNPCCache2;
		}
		else
		{
			if(MaleNPCCache == null)
			{
				maleNPCCache = Instantiate(male_AvatarPrefab);
				maleNPCCache.gameObject.SetActive(false);

				DontDestroyOnLoad(maleNPCCache);
			}
			if(!MaleNPCCache.activeSelf)
				return MaleNPCCache;

			if(MaleNPCCache2 == null)
			{
				maleNPCCache2 = Instantiate(male_AvatarPrefab);
				maleNPCCache2.gameObject.SetActive(false);

				DontDestroyOnLoad(maleNPCCache2);
			}
			if(!MaleNPCCache2.activeSelf)
				return MaleNPCCache2;
		}
		return null;
	}

	/// <summary>
	/// A single friend avatar is created lazily, without DontDestroyOnLoad. It is returned whether
	/// or not it is already active.
	/// </summary>
	public GameObject GetFriendAvatarCache()
	{
		if (NPCAvatarObject == null) {
			
			player_AvatarPrefab.GetComponent<PlayerAvatarController>().isFriendPrefab = true;
			npcAvatarCache = Instantiate(player_AvatarPrefab);
			npcAvatarCache.gameObject.SetActive(false);
		}

		return NPCAvatarObject;
	}

	/// <summary>
	/// Activates the first inactive pooled canvas before returning it. It never creates one, and
	/// returns null when the pool is empty or fully in use.
	/// </summary>
	public gtCanvas GetCanvasCache()
	{
		for(int i=0; i<taskCanvasCache.Count; i++)
		{
			if(!taskCanvasCache[i].gameObject.activeSelf)
			{
				taskCanvasCache[i].gameObject.SetActive(true);
				return taskCanvasCache[i];
			}
		}
		return null;
	}

	public void InitPreSceneChangeAction(System.Action preSceneChangeAction)
	{
		this.preSceneChangeAction = preSceneChangeAction;
	}

	public void InitPostSceneChangeAction(System.Action postSceneChangeAction)
	{
		this.postSceneChangeAction = postSceneChangeAction;
	}

	/// <summary>
	/// True until the first transition with a current location finishes. It gives zero audio fades
	/// and allows the boot message only once.
	/// </summary>
	private bool isFirstTransition = true;

	protected override void PreSceneChange(string sceneName)
	{
		// Once the tutorial has ended, sends the tracking events a single time, then sets
		// tutorial_end_send_ping to 1 so that later transitions skip them.
		if(gtVariableTable.GetValue("tutorial_end") != 0 && gtVariableTable.GetValue("tutorial_end_send_ping") == 0) {
			AsatPlugin.Event("mira002", 1);
			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
			com.adjust.sdk.Adjust.trackEvent(adjustEvent);

			gtLogger.Log("Send tuorial end ping");
			gtVariableTable.SetValue("tutorial_end_send_ping", 1);
		}

		// Loads the HUD scene additively when no HudController is registered, and uses the HUD
		// below only if an instance is found.
		if(HudController.GetInstance() == null)
			Application.LoadLevelAdditive("HudScene");

		if(HudController.GetInstance() != null)
		{
			HudController.GetInstance().UpdateChatSceneName(sceneName);
			HudController.GetInstance().StartHideSpotLight();
		}

		if(MyRoomHudController.GetInstance() != null)
			MyRoomHudController.GetInstance().gameObject.SetActive(false);
		
		RankingController.Instance.EnableRankingObject ();

		KwAudioManager.GetInstance().PreSceneChange(sceneName, isFirstTransition ? 0f : KwAudioManager.GetInstance().fadeDuration);

		// Clear friend ID if we are going in a new scene
		if (sceneName != "Shibuya_Building_3") {
			RoomInitializer.friendID = 0;
		}
		gtStaticComponent<gtProjectManager>.Instance.LoadedNewScene (sceneName);

		iTween.tweens.Clear();

		AtlasManager.GetAtlasByName("SceneAtlas").ClearAtlas();

		base.PreSceneChange(sceneName);

		// PlayerAvatarObject is used without a null check, so InitializeAvatarCache must have run
		// before any scene change.
		EmotionController emotionController = PlayerAvatarObject.GetComponent<EmotionController> ();
		if (emotionController != null) {
			emotionController.RestartEmotion();
		}

		EscapeAvatarCache();
		if(preSceneChangeAction != null) {
			preSceneChangeAction();
			preSceneChangeAction = null;
		}

		// Leaving customizeScreen or shopScene keeps the earlier value. For example, Town to
		// shopScene stores Town, and shopScene to Map still leaves Town, so LoadPreviousLocation
		// skips the menu scenes.
		if (gtGameManager.currentLocation == null) {
			Instance.saveData.previousLocation = string.Empty;
		} else if (gtGameManager.currentLocation.SceneName == "customizeScreen" || gtGameManager.currentLocation.SceneName == "shopScene") {
			
		} else {
			Instance.saveData.previousLocation = gtGameManager.currentLocation.SceneName;
		}

		if(HudController.GetInstance() != null)
			HudController.GetInstance().HideLocationHud();

		// Entering either menu scene pauses the emotion that was restarted above and records the
		// scene as lastLocation.
		if (sceneName == "customizeScreen" || sceneName == "shopScene") {
			// pasue emotion
			if (emotionController != null) {
				emotionController.PauseEmotion ();
			}

			Instance.saveData.lastLocation = sceneName;
		}
	}

	/// <summary>
	/// Runs after the base handler: it posts pending actions, requests the following list, checks
	/// the event dialog, shows any reserved start effect and finally runs the one-shot callback.
	/// </summary>
	protected override void PostSceneChange(string sceneName)
	{
		base.PostSceneChange(sceneName);

		// Post actions here

		// send actions
		KwActionService.GetInstance().PostAction();
		// follow
		KwSystemManager.Instance.GetFollowingOfUserId(PlayerInfo.UId, null, null, null);

		//firework
		CheckShowEventDialog(sceneName);

		if (reservedShowMiniGameStartEffect) {
			HudController.GetInstance ().GenerateProjectStartScreen ();
			reservedShowMiniGameStartEffect = false;
		}

		if(postSceneChangeAction != null) {
			postSceneChangeAction();
			postSceneChangeAction = null;
		}
	}

	/// <summary>
	/// The event dialog is skipped in menu and top scenes, before the tutorial ends and without a
	/// HUD. An ID of 0 means nothing to show. A shown ID is marked as seen, and the event notice
	/// flag is set.
	/// </summary>
	private void CheckShowEventDialog(string sceneName)
	{
		//イベントダイアログ表示のチェック
		if (sceneName == "customizeScreen" || sceneName == "shopScene" || sceneName == "TopScene") {
			return;
		}
		if(gtVariableTable.GetValue("tutorial_end") == 0) {
			return;
		}
		if(HudController.GetInstance() == null) {
			return;
		}

		int showEventID = GameEventManager.Instance.GetNeedShowEventDialogID();
		if(showEventID != 0) {
			HudController.GetInstance().ShowEventUI(showEventID);
			GameEventManager.Instance.SetEverShowEventDialogValue(showEventID);

			GameEventManager.Instance.SetEventUINotice(KwConstant.TRUE_NUM);
		}
	}

	/// <summary>
	/// Local pool of server-supplied users. Each GetRandomUser call removes one random entry, and
	/// the server is asked again only once the pool is empty.
	/// </summary>
	private List<KwRandomUserData> randomUserList = new List<KwRandomUserData>();

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the index is always valid. On an empty
	/// server reply onComplete gets null, and on a failure only onError runs and the error is
	/// logged.
	/// </summary>
	public void GetRandomUser(Action<KwRandomUserData> onComplete, Action onError = null)
	{
		if(randomUserList.Count > 0)
		{
			//return userdata from random list
			int index = UnityEngine.Random.Range(0, randomUserList.Count);
			onComplete(randomUserList[index]);

			randomUserList.RemoveAt(index);
		}
		else
		{
			//get randam user list from server
			KwUserDataService.GetInstance().GetRandomUser(randomUsers =>  {
				//when return 0 user
				if(randomUsers.Count == 0) {
					onComplete(null);
				} else {
					randomUserList = randomUsers;

					int index = UnityEngine.Random.Range(0, randomUserList.Count);
					onComplete(randomUserList[index]);

					randomUserList.RemoveAt(index);
				}
			}, error =>  {
				if(onError != null)
					onError();
				Debug.LogError("[" + error.ErrorCode + "]" + error.Content);
			}, exception =>  {
				if(onError != null)
					onError();
				Debug.LogException(exception);
			});
		}
	}

	/// <summary>
	/// Passers-by need the tutorial to be finished and the player's level to reach
	/// start_randompop_level. Then a roll of 0 to 49 returns early, so about half of the calls
	/// continue.
	/// </summary>
	private void PopRandomUser()
	{
		//チュートリアルが終わってない
		if(gtVariableTable.GetValue("tutorial_end") == 0)
			return;

		if(Instance.PlayerInfo.Level < gtVariableTable.GetValue("start_randompop_level"))
			return;

		//通行人の50%の確率で必ず出現させる。
		if(UnityEngine.Random.Range(0,100) < 50)
			return;
		
		// Markers are gathered before the asynchronous fetch. Every random-NPC marker not yet
		// popped receives the same fetched user.
		KwAvatarMarkerComponent[] avatarMarkers = FindObjectsOfType<KwAvatarMarkerComponent>();

		if(KwUserDataService.GetInstance() == null)
			return;

		GetRandomUser(randomUser =>
		{
			if(randomUser != null)
			{
				foreach(KwAvatarMarkerComponent npc in avatarMarkers)
				{
					if(!npc.isRandomNPCMarker)
						continue;

					if(npc.Poped)
						continue;

					npc.PopOtherUser(randomUser);
				}
			}
		});
	}

	/// <summary>
	/// Stored only in saveData, and written to storage by the next MarkForSave.
	/// </summary>
	public void SetUserName(string userName)
	{
		Instance.saveData.userName = userName;
	}

	/// <summary>
	/// Reapplies the camera mask, then refreshes the chat before the avatar markers are initialized
	/// with its current node data, and then saves.
	/// </summary>
	protected override void FinishSceneTransition()
	{
		base.FinishSceneTransition();

		Camera.main.cullingMask = (int)Instance.mainCameraLayerMask;

		// Fill in the chat based on system information
		gtSingleton<KwChatUIManager>.Instance.RefreshChatWindows();

		KwAvatarMarkerComponent.InitalizeAllAvatarMarker(gtSingleton<KwChatUIManager>.Instance.currentNodeData);

		// Save game no matter what
		MarkForSave(true);

		// audio manager
		if (gtGameManager.currentLocation != null) {
			// On the first transition only, a boot message opens either the refund dialog or a
			// text dialog with closeStatus.boot_message.
			if (isFirstTransition && KwGameManager.closeStatus.has_boot_message) {
				if (KwGameManager.closeStatus.enable_refund) {
					KwGameManager.Instance.ShowRefundDialog();
				} else {
					KwGameManager.Instance.ShowLergeSizeDialog(
						"確認",
						KwGameManager.closeStatus.boot_message
					);
				}
			}

			KwAudioManager.GetInstance().ChangeSceneBGM(gtGameManager.currentLocation.SceneName,
			                                            isFirstTransition ? 0f : KwAudioManager.GetInstance().waitDuration,
			                                            isFirstTransition ? 0f : KwAudioManager.GetInstance().fadeDuration);
			isFirstTransition = false;

			//通行人だすかどうか
			if(!gtGameManager.currentLocation.SceneName.Contains("Building") &&
			   !gtGameManager.currentLocation.SceneName.Contains("Room"))
			{
				PopRandomUser();
			}
		}

		// The location HUD is shown unless the IsNotRegister preference equals
		// KwConstant.TRUE_NUM. A missing key reads as 1.
		if(PlayerPrefs.GetInt("IsNotRegister", 1) != KwConstant.TRUE_NUM &&
		   HudController.GetInstance() != null)
		{
			HudController.GetInstance().ShowLocationHud();
			KwMapData locationData = gtGameManager.currentLocation != null ? KwMasterData.GetMapDataBySceneName(gtGameManager.currentLocation.SceneName) : null;
			if(locationData != null)
			{
				HudController.GetInstance().ChangeLocationName(locationData.name);
			}
		}
	}

	private void DelayActivateAvatar() {
	}

	/// <summary>
	/// Refuses while loading. Otherwise it maps the player's saved spot ID to a scene, falling back
	/// to defaultSceneName when no map data matches.
	/// </summary>
	public override bool LoadLastSaveLocation()
	{
		if (IsLoading)
			return false;

		// player last saved location
		int playerLocation = GetInstance().PlayerInfo.Location;
		KwMapData mapData = KwMasterData.GetMapDataBySpotId(playerLocation);
		if(mapData == null)
			gtGameManager.StartSceneTransition(defaultSceneName, null, true);
		else
			gtGameManager.StartSceneTransition(mapData.scene_name, null, true);

		return true;
	}

	/// <summary>
	/// Fails when loading, when there is no save data or when no previous location has been stored.
	/// </summary>
	public override bool LoadPreviousLocation()
	{
		if (IsLoading || saveData == null || string.IsNullOrEmpty(saveData.previousLocation))
			return false;

		gtGameManager.StartSceneTransition(saveData.previousLocation, null, true);

		return true;
	}

	private void OnSave(gtEvent pEvent)
	{
		gtTimer.AddDelay(5000.0, gtHelpers.Hash("save_timer"), OnSave, null, 5000.0);
	}

	// Platform facebook
	public bool FacebookSignIn()
	{
		return false;
	}

	/// <summary>
	/// Creates the loading UI once, parented to the manager, kept across loads and hidden at first.
	/// </summary>
	private void InitializeLoadingUI()
	{
		if(loadingUIObject == null && loadingUI != null)
		{
			loadingUIObject = Instantiate(loadingUI);
			loadingUIObject.transform.SetParent(transform);

			DontDestroyOnLoad(loadingUIObject);

			loadingUIObject.ShowLoadingUI(false);
		}
	}

	public void ShowLoadingUI(bool visible)
	{
		loadingUIObject.ShowLoadingUI(visible);
	}

	public void ShowLoadingByCountDown(float seconds)
	{
		loadingUIObject.ShowLoadingByCountDown(seconds);
	}

	public void ShowMaintenanceDialog(string text)
	{
		ShowTitleRefundDialog ();
	}

	/// <summary>
	/// needMore is placed into the storage message as megabytes, and pressing OK quits the
	/// application.
	/// </summary>
	public void ShowLessStorageDialog(int needMore)
	{
		modalDialog.SetupDialog("容量不足", 
			                    string.Format("アプリに必要な空き容量が\nあと{0}MB以上必要です。", needMore) + "\n\n\n十分な空き容量を確保して\n再度お試しください。", "OK", data =>  {
									Application.Quit();
								}, null, ModalDialogButtonType.OK, string.Empty);
		modalDialog.ShowDialog();
	}

	public void ShowLergeSizeDialog(string title, string message) 
	{
		modalDialog.SetupDialog(title, message, "はい", null, null, ModalDialogButtonType.OK, string.Empty);
		modalDialog.ShowDialog();
	}

	public void ShowNewVersiontDialog()
	{
		//新しいバージョンがあります
		modalDialog.SetupDialog("確認", "新しいバージョンがあります\n\nストアからダウンロードしてください", "ストアへ移動", data =>  {
			Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID");
		}, null, ModalDialogButtonType.OK, string.Empty);
		modalDialog.ShowDialog();
	}

	public void ShowRefundDialog()
	{
		refundCanvasController.InitializeText ();
		refundCanvasController.ShowDialog ();
	}

	public void ShowTitleRefundDialog()
	{
		refundCanvasController.InitializeTitleRefundText ();
		refundCanvasController.ShowDialog ();
	}

	/// <summary>
	/// Ignored while the modal dialog is already showing, so the first fatal error keeps the
	/// dialog. OK runs onClose when given and otherwise quits the application.
	/// </summary>
	public void ShowFatalErrorDialog(string title, string message, Exception e = null, System.Action onClose = null)
	{
		if (modalDialog.parentObject.activeSelf)
			return;

		if (e != null)
			gtLogger.LogException (e);

		modalDialog.SetupDialog(title, message, "OK", data =>  {
			if(onClose != null)
				onClose.Invoke();
			else
				Application.Quit();
		}, null, ModalDialogButtonType.OK, string.Empty);
		modalDialog.ShowDialog();
	}

	/// <summary>
	/// Lets code outside a MonoBehaviour run a coroutine on the registered manager, so Awake must
	/// have set sharedInstance first.
	/// </summary>
	public static Coroutine BeginCoroutine(IEnumerator routine)
	{
		return GetInstance().StartCoroutine(routine);
	}
}
