using UnityEngine;
using UnityEngine.UI;

using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

using pellaNo.Objects;
using pellaNo.Utilities;
using pellaNo.Rendering;
using pellaNo.Analytics;
using pellaNo.GameSystems;
using pellaNo.Clothing;
using pellaNo.Serialization;

using pellaNo.Web;
using pellaNo.UI;
using IODirectory = System.IO.Directory;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace pellaNo.Manager
{
	[ExecuteInEditMode]
	public class gtGameManager : MonoBehaviour, IGtEventHandler
	{
		[HideInInspector]
		public static readonly string frameworkVersion = "1.1.0";
		
		#region Public Enums

		public enum EBaseGameManagerLoad_Stage
		{
			/*0*/	SetDeviceID,
			/*1*/	CheckForUpdates,
			/*2*/	WaitForServerResponse,
			/*3*/	LoadBundles,
			/*4*/	WaitForBundles,
			/*5*/	FetchWebBuild,
			/*6*/	WaitingForWebBuild,
			/*7*/	CheckGameManagerUpdate,
			/*8*/	LastStage,

			Disabled = -1
		}
		
		public enum EAssetUpdaterState
		{
			/*0*/	kAssetUpdaterState_None = 0,
			/*1*/	kAssetUpdaterState_CheckNeeded,
			/*2*/	kAssetUpdaterState_Checking,
			/*3*/	kAssetUpdaterState_CheckFailed,
			/*4*/	kAssetUpdaterState_CheckSucceeded,
			/*5*/	kAssetUpdaterState_Downloading,
			/*6*/	kAssetUpdaterState_Complete,
			/*7*/	kAssetUpdaterState_Count,
		}

		//Matches these exactly for CheckRendererSupportsAtlasing() - AtlasWriter.dll
		public enum GfxDeviceRenderer
		{
			kGfxRendererOpenGL = 0,        // OpenGL
			kGfxRendererD3D9,              // Direct3D 9
			kGfxRendererD3D11,             // Direct3D 11
			kGfxRendererGCM,               // Sony PlayStation 3 GCM
			kGfxRendererNull,              // "null" device (used in batch mode)
			kGfxRendererHollywood,         // Nintendo Wii
			kGfxRendererXenon,             // Xbox 360
			kGfxRendererOpenGLES_Obsolete, // OpenGL ES (obsolete, not used anymore; OpenGLES1 is not natively supported by Unity)
			kGfxRendererOpenGLES20Mobile,  // OpenGL ES 2.0 Mobile
			kGfxRendererMolehill_Obsolete, // Flash Stage3D (obsolete, not used anymore)
			kGfxRendererOpenGLES20Desktop_Obsolete, // OpenGL ES 2.0 Desktop context (obsolete, not used anymore; OpenGLES2 is not handled specially any more)
			kGfxRendererOpenGLES30,        // OpenGL ES 3.0
			kGfxRendererCount
		};

		public enum TransitionType
		{
			FadeIn,
			FadeOut,
			None
		}

		#endregion Public Enums
		
		#region Public Properties

		/// <summary>
		/// The current gt game manager instance. This will be null until the manager's Awake function is called.
		/// </summary>
		public static gtGameManager instance
		{
			get { return managerInstance; }
		}

		/// <summary>
		/// Reports the current level of the player
		/// </summary>
		public virtual int PlayerLevel
		{
			// Falls back to level 1 until player data is set.
			get { return playerData == null ? 1 : playerData.Level; }
		}

		/// <summary>
		/// Reports whether the load process is currently in progress
		/// </summary>
		public bool IsLoading
		{
			get { return isGameManagerLoading; }
		}

		/// <summary>
		/// The name of the load scene (and title scene if there's no data to load)
		/// </summary>
		public string LoadSceneName
		{
			get { return loadSceneName; }
		}

		/// <summary>
		/// The gtApplication instance, this will provide access to helpful application stats such as the number of unique app launches
		/// </summary>
		public gtApplication MainApplication
		{
			get { return mainApplication; }
		}

		/// <summary>
		/// The current gt renderer in use, this will read DX8, DX11, etc.
		/// </summary>
		public gtGameManager.GfxDeviceRenderer CurrentRenderer
		{
			get { return currentRenderer; }
		}

		/// <summary>
		/// The data object that stores the player information, ideally should only store player information.
		/// </summary>
		public gtPlayerBase PlayerData
		{
			get { return playerData; }
			set { playerData = value; }
		}

		/// <summary>
		/// The Manager's Event handler
		/// </summary>
		public gtEventHandler EventHandler 
		{
			get
			{
				// Created on first access, so callbacks can be added before Awake has run.
				if (eventHandler == null)
				{
					eventHandler = new gtEventHandler();
				}

				return eventHandler;
			}
			protected set
			{
				eventHandler = value;
			}
		}

		#endregion
		
		#region Public Scene Functions

		/// <summary>
		/// Returns all scene data in the current project version
		/// </summary>
		public static LocationData[] GetScenesInBuild()
		{
			return gtGameScenes.GetScenesInBuild();
		}

		public static LocationData GetLocationDataFromSceneName(string sceneName)
		{
			return gtGameScenes.GetLocationDataFromSceneName(sceneName);
		}

		#endregion

		#region Public Manager Functions

		/// <summary>
		/// Reads DLL to determine which renderer is currently in use, used only for atlas generation in the editor
		/// </summary>
		[DllImport("AtlasWriter")]
		private static extern int GetRenderingDevice();

		public static void CreateGameManager()
		{
			if (instance == null)
			{
				// Uses the manager already in the scene. It is never created from nothing.
				gtGameManager manager = FindObjectOfType(typeof(gtGameManager)) as gtGameManager;
				if (manager == null)
				{
					gtLogger.LogWarning("managers", "No game manager in current scene!");
					return;
				}
				else
				{
					manager.Awake();
				}
			}
		}


		/// <summary>
		/// Finds the scene whose Unity scene name hashes to the given value. If no scene in the
		/// build matches, nothing happens.
		/// </summary>
		public static void StartSceneTransition(int sceneName)
		{
			LocationData[] gameScenes = GetScenesInBuild();
			for(int i = 0; i < gameScenes.Length; ++i)
			{
				string unitySceneName = gameScenes[i].GetUnitySceneName();
				if(sceneName == gtHelpers.Hash(unitySceneName))
				{
					StartAsyncLoad(unitySceneName);
					instance.BeginSceneTransition(unitySceneName);
					return;
				}
			}
		}

		static bool isFirstTransition = true;
		public static void StartSceneTransition(string sceneName, Cost[] costs = null, bool addAction = true)
		{
			// The first transition and the tutorial room, shop and customize scenes are logged as
			// open actions, except TopScene. Every other scene is logged as a move action, and
			// only when it differs from the current location's scene.
			if (!isFirstTransition && sceneName != "TutMyRoom" && sceneName != "shopScene" && sceneName != "customizeScreen") {
				if(sceneName != currentLocation.SceneName) {
					if(costs != null) {
						KwActionService.GetInstance().AddMoveAction(sceneName, null);
					} else {
						KwActionService.GetInstance().AddMoveAction(sceneName, costs);
					}
				}
			} else {
				if(sceneName != "TopScene") {
					KwActionService.GetInstance().AddOpenAction(sceneName);
				}
			}
			// After the first call, every later transition goes through the move branch. The async
			// load is queued before the fade starts.
			isFirstTransition = false;
			StartAsyncLoad(sceneName);
			instance.BeginSceneTransition(sceneName);
		}

		public static void EndSceneTransition()
		{
			instance.FinishSceneTransition();
		}

		#endregion

		#region Routines

		private static AsyncOperation sync;

		/// <summary>
		/// Activation is held back, so Unity stops the load at progress 0.9. ChangeScene polls for
		/// that value and then allows activation. Loading runs at low background priority so the
		/// fade stays smooth.
		/// </summary>
		private static void StartAsyncLoad(string sceneName) {
			sync = Application.LoadLevelAsync(sceneName);
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			sync.allowSceneActivation = false;
		}

		/// <summary>
		/// Load scene routine that is called once a scene load begin
		/// </summary>
		private static IEnumerator ChangeScene(string sceneName)
		{
			if (!instance)
				CreateGameManager();

			if (currentLocation)
				currentLocation.ExitLocation();

			instance.PreSceneChange(sceneName);

			// 0.9 is the highest progress Unity reports while allowSceneActivation is false, so
			// this loop ends only when the scene is fully loaded and waiting.
			while(sync.progress < 0.9f) {
				yield return new WaitForEndOfFrame();
			}

			// The room scenes need the player's room data and owned interior data before they
			// activate. The success and failure callbacks both clear the flags, so a failed fetch
			// still lets the scene load.
			if ( sceneName == "Shibuya_Building_3" || sceneName == "TutMyRoom" ) {
				bool loadingMyRoomData = true;
				RoomInitializer.GetPlayerRoomData(
					() => {
						loadingMyRoomData = false;
					},
					() => {
						loadingMyRoomData = false;
					});

				bool loadingOwnedInteriorData = true;
				RoomInitializer.GetOwnedInteriorData(
					() => {
						loadingOwnedInteriorData = false;
					}, 
					() => {
						loadingOwnedInteriorData = false;
					});

				// Both requests run at the same time, and activation waits for whichever finishes
				// last.
				while (loadingMyRoomData || loadingOwnedInteriorData)
				{
					yield return 0;
				}
			}
			// Activation comes after any room data has arrived. PostSceneChange and the save mark
			// follow in the same frame, after activation is allowed.
			sync.allowSceneActivation = true;
			instance.PostSceneChange(sceneName);
			instance.MarkForSave();
		}

		#endregion
		
		#region IGTEventHandler

		public void AddCallback(Enum type, gtEventHandler.CallbackFunction func, object userData)
		{
			EventHandler.AddCallback(type, func, userData, true);
		}

		public void AddCallback(Enum type, System.Reflection.MethodInfo method, object userData)
		{
			EventHandler.AddCallback(type, method, userData);
		}

		public void RemoveCallbacks(Enum type)
		{
			EventHandler.RemoveCallbacks(type);
		}

		public void RemoveCallbacks(Enum type, gtEventHandler.CallbackFunction func)
		{
			EventHandler.RemoveCallbacks(type, func);
		}

		public void Raise(gtEvent pEvent)
		{
			EventHandler.Raise(pEvent);
		}

		#endregion

		#region Manager Interfaces

		/// <summary>
		/// Check whether a cost exists based on the cost type
		/// </summary>
		public virtual bool CheckCost(int costType, int amount)
		{
			gtLogger.LogWarning("managers", "CheckCost function in gtGameManager has not been implemented.");
			return true;
		}

		public bool CheckCost(string costType, int amount)
		{
			return CheckCost(gtHelpers.Hash(costType), amount);
		}

		/// <summary>
		/// Spends the given amount of the cost type
		/// </summary>
		public virtual void SpendCost(int costType, int amount)
		{
			gtLogger.LogWarning("managers", "SpendCost function in gtGameManager has not been implemented.");
		}

		/// <summary>
		/// Hash the string and pass to the int spend cost function
		/// </summary>
		public void SpendCost(string costType, int amount)
		{
			SpendCost(gtHelpers.Hash(costType), amount);
		}

		/// <summary>
		/// Initializes the data and UI managers.
		/// </summary>
		public void InitializeManager()
		{
			gtSingleton<ChatDataManager>.PostLoad();
			gtSingleton<QuestDataManager>.Instance.Initialize();
			gtSingleton<HintDataManager>.Instance.Initialize();
			gtSingleton<QuestUIManager>.Instance.Initialize();
			gtSingleton<HintUIManager>.Instance.Initialize();
			gtSingleton<SnsUIManager>.Instance.Initialize();
			gtSingleton<TwitterUIManager>.Instance.Initialize();
			KwActionService.Initialize();
		}
		
		/// <summary>
		/// For any post-destroy things that need to run during OnDestroy
		/// </summary>
		protected virtual void OnManagerDestroy()
		{
		}

		/// <summary>
		/// Load events
		/// </summary>
		public virtual string GetLoadingMessage()
		{
			return loadingStatusText;
		}

		/// <summary>
		/// Marks the game manager for a serialization save at the most suitable, just before the next update
		/// </summary>
		public virtual void MarkForSave(bool forceNextUpdate = false)
		{
			
		}

		/// <summary>
		/// Loads the last save location, returns false while loading
		/// </summary>
		public virtual bool LoadLastSaveLocation()
		{
			if (IsLoading)
				return false;

			return true;
		}

		public virtual bool LoadPreviousLocation() {
			if( IsLoading )
				return false;

			return true;
		}

		public virtual void HandledGameEvent(QuestEventData eventData)
		{

		}

		#endregion
		
		#region Engine specific hooks


	
		public void Awake( )
		{
			if( FirstTimeStartup() )
				OnStart();
		}

		public void Update()
		{
			// ExecuteInEditMode also runs Update in the editor. A missing instance there is
			// rebuilt through Awake.
			if(managerInstance == null)
				Awake();

			if(!Application.isPlaying)
				return;

			// Update all the things!
			gtTimer.Update();
			gtTweener.Update();

			// Are we loading?
			if(isGameManagerLoading)
			{
				FinishLoading();
			}

			// Update Managers
			gtEventManager.Update();
			gtEffectManager.Update();

			// Updatable components do not tick while loading.
			if (!isGameManagerLoading)
			{
				for (int i = 0; i < updatableComponentList.Count; ++i)
				{
					if (updatableComponentList[i] != null)
						updatableComponentList[i].Update();
				}
			}

			OnUpdate(isGameManagerLoading);
		}
	
		public void OnDestroy()
		{
			// Special cases where the manager is a singleton
			if (managerInstance && managerInstance == this)
			{
				OnManagerDestroy();
				AtlasManager.Cleanup();
				AssetBundleManager.UnloadAll();
			}
		}
	
		public void OnApplicationQuit()
		{		
			
			OnAppExit();
		}

		public void OnApplicationPause(bool focusStatus)
		{
			// Unity passes true when the app is paused. Reminders are booked on pause and cleared
			// on resume. Every reminder is cleared first, so the same ids are never booked twice.
			if (focusStatus) {
				KwActionService.GetInstance().PostAction(true);
				LocalNotificationManager.GetInstance().ClearLocalNotification();
				//notificationId 1 体力全回復をお知らせする
				int remineVitality = KwGameManager.Instance.PlayerInfo.Vitality;
				int maxVitality = KwMasterData.GetLevelDataByLevelId(KwGameManager.Instance.PlayerInfo.Level).Vitality;
				if(remineVitality < maxVitality) {
					// Books reminder 1 for when stamina is full. Each missing point adds 5
					// minutes, so a maximum of 50 with 38 left gives 12 * 5 = 60 minutes from now.
					// Nothing is booked when stamina is already at or above the maximum.
					LocalNotificationManager.GetInstance().InitiLocalNotification(DateTime.Now.AddMinutes((double)((maxVitality-remineVitality)*5)), "体力が全回復したよ！さあ、お仕事お仕事♪", "time", 1);
				}
				//noticifationId 2 お仕事の終了をお知らせする
				var projectManager = gtStaticComponent<gtProjectManager>.Instance;
				// Reminder 2 is booked only while at least one project instance exists.
				// GetLastTimeOfActiveProject is treated as a number of seconds from now.
				if(projectManager.ProjectInstances.Count != 0){
					uint secondsUntilDone = projectManager.GetLastTimeOfActiveProject();
					LocalNotificationManager.GetInstance().InitiLocalNotification(DateTime.Now.AddSeconds((double)secondsUntilDone), "お仕事が終わったよ！みんなの反応が楽しみだね♪", "time", 2);
				}
				//notificationId 3 ~ 8 一定時間経ったらファンの存在をお知らせする
				LocalNotificationManager.GetInstance().InitiLocalNotification(DateTime.Now.AddHours(24), "ファンのみんながあなたのことを待ってるよ♪", "time", 3);
				LocalNotificationManager.GetInstance().InitiLocalNotification(DateTime.Now.AddHours(72), "ファンのみんながあなたのことを待ってるよ♪", "time", 4);
				for (int i = 1; i <= 4; ++i ) {
					// Books reminders 5 to 8 at 148, 296, 444 and 592 hours. Ids 3 and 4 are taken
					// by the 24 and 72 hour reminders, so these ids start at 4 + 1.
					LocalNotificationManager.GetInstance().InitiLocalNotification(DateTime.Now.AddHours(148*i), "ファンのみんながあなたのことを待ってるよ♪", "time", 4 + i);
				}
			} else {
				LocalNotificationManager.GetInstance().ClearLocalNotification();
			}

			// Stops the initial play resume when the app first launches
			if( !canCheckFocus )
			{
				canCheckFocus = true;
				return;
			}

			if( !focusStatus ) // Focus gained
			{
				gtLogger.Log("managers", "Application gained focus");

				OnGainFocus();
			}
			else // Focus lost
			{				
				OnLoseFocus();
			}
		}

		/// <summary>
		/// Rebuilds the location data based on the scenes included in the build settings
		/// </summary>
		public void UpdateScenesInBuild()
		{
			gtGameScenes.UpdateScenesInBuild();
		}

		#endregion
		
		#region Manager Routines

		/// <summary>
		/// Restarts the game scene, either by destroying the game manager DDOL object or not
		/// </summary>
		/// <param name="destroyObject"> true to destroy the DDOL game manager object, false to just start loading</param>
		public void Restart( bool destroyObject = false )
		{		
			StartLoading();

			string targetLoadScene = OnRestart( destroyObject );

			if( destroyObject ) // Go away!
			{
				updatableComponentList.Clear();

				// Destroying a component fires OnComponentDestroyed, which removes it from the
				// lists. Walking backwards keeps the indices that are still to be visited valid.
				for (int i = componentList.Count - 1; i >= 0; i--)
				{
					componentList[i].DestroyComponent();
				}
				componentList.Clear();

				// Cleared so that the Awake below runs the full first-time setup again.
				isFirstTimeStartup = false;
				gtScriptableObject<gtStringManager>.Destroy();
				gtGameScenes.ClearInstance();
				gtScriptableObject<gtGameScenes>.Create();

				AtlasManager.Cleanup();

				Awake();
			}
			else
			{
				// Only the updatable components are destroyed. The rest stay alive and receive
				// OnStart again.
				for (int i = updatableComponentList.Count - 1; i >= 0; i--)
				{
					componentList.Remove(updatableComponentList[i]);
					updatableComponentList[i].DestroyComponent();
				}
				updatableComponentList.Clear();
				OnStart();
			}

			// The flag is set after the components are rebuilt. The load scene then loads at once,
			// replacing the current scene.
			isGameManagerLoading = true;
			Application.LoadLevel( targetLoadScene );
		}

		/// <summary>
		/// Wipes the player's progress then reloads the game
		/// </summary>
		public void WipeSave()
		{
			gtSerializationManager.WipeSave();
			PlayerPrefs.DeleteAll();
			Restart(true);
		}
		/// <summary>
		/// Called when the game manager begins to load
		/// </summary>
		public void StartLoading( )
		{
			currentLoadingStage = 0;
			assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_CheckNeeded;
			// Start the load process
			isGameManagerLoading = true;
		}

		/// <summary>
		/// Called when the game manager loading completes.
		/// </summary>
		public void FinishLoading( )
		{
			isGameManagerLoading = false;
		}

		public void AddUpdatableGtComponent(IGtComponent component)
		{
			updatableComponentList.Add(component);
			AddGtComponent(component);
		}

		/// <summary>
		/// Gets a manager component of type <typeparamref name="T"/>. T must be a class which extends IGtComponent.
		/// Returns null if no component of type <typeparamref name="T"/> exists.
		/// </summary>
		/// <typeparam name="T">
		/// A class which extends <paramref name="IGtComponent"/>.
		/// </typeparam>
		public T GetGtComponent<T>() where T : IGtComponent
		{
			// Matches the exact type only, so a subclass of T is not returned. If there is no
			// match, the result is null.
			Type type = typeof(T);
			for (int i = 0; i < componentList.Count; i++)
			{
				if(componentList[i].GetType() == type)
					return (T)componentList[i];
			}
			return default(T);
		}

		#endregion
		
		#region Protected Events

		/// <summary>
		/// First time startup messages go here
		/// </summary>
		protected virtual void OnFirstTimeStartup()
		{
		
		}

		/// <summary>
		/// Start messages go here
		/// </summary>
		protected virtual void OnStart()
		{
			if (!Application.isPlaying)
				UpdateScenesInBuild();
		}

		/// <summary>
		/// Update messages go here.
		/// </summary>
		/// <param name="isLoading"> 
		/// Whether the game manager is currently loading, useful for events that should not occur during a load process like raising events
		/// </param>
		protected virtual void OnUpdate( bool isLoading )
		{
			
		}

		/// <summary>
		/// What to do on app restart, this should NOT perform any actions that will reset the manager's components but instead perform the
		/// game-specific logic such as new instance initialization
		/// </summary>
		/// <param name="destroyObject"> The destroyObject parameter passed to Restart </param>
		protected virtual string OnRestart( bool destroyObject )
		{
			return gtGameScenes.GetLoadScene();
		}

		/// <summary>
		/// For handling app exit or destroy functionality, this is called when the application quits
		/// </summary>
		protected virtual void OnAppExit()
		{
			gtLogger.Destroy();
			gtScriptableObject<gtStringManager>.Destroy();
			gtScriptableObject<gtLocalizationManager>.Destroy();
		}

		/// <summary>
		/// What to do when the application loses focus.
		/// </summary>
		protected virtual void OnLoseFocus()
		{ 

		}

		/// <summary>
		/// What to do when the application regains focus.
		/// </summary>
		protected virtual void OnGainFocus()
		{

		}

		protected virtual void OnEditorRecompile()
		{
			AtlasManager.Initialize(textureAtlases);

			if (!gtScriptableObject<gtLocalizationManager>.Exists())
				gtScriptableObject<gtLocalizationManager>.Create();

			if (!gtScriptableObject<gtStringManager>.Exists())
				gtScriptableObject<gtStringManager>.Create();

			// Resets the game scene data on recompile, needed after script changes
			UpdateScenesInBuild();
		}

		/// <summary>
		/// Restarts the game if the application is in playmode and the language is switched. In editmode, the event is raised
		/// and the flash scenes regenerate their meshes.
		/// </summary>
		/// <param name="locEvent"> The language change event, its user data tells whether the language is switched </param>
		public virtual void OnLanguageChange( gtEvent locEvent )
		{
			// UserData must be a bool, because the cast throws on anything else.
			bool switchLanguage = (bool)locEvent.UserData;
			if (Application.isPlaying && switchLanguage)
			{
				instance.Restart(true);
				// the entire scene is reloaded, no need for references to the destroyed objects
				gtLocalizationManager.ClearLanguageChangeListeners();
			}
			else if (!Application.isPlaying)
			{
				Raise(locEvent);

				FlashScene[] scenes = FindObjectsOfType<FlashScene>();
				for (int i = 0; i < scenes.Length; ++i)
				{
					scenes[i].generateMeshesFlag = true;
					scenes[i].Update();
				}
			}
		}

		#endregion
		
		#region Downloading

		protected virtual void HandleLocalAssetBundles(string extension = "*.unity3d", string directory = "../_AssetBundles")
		{
			if (Application.isPlaying && !hasDownloaded && !ignoreAssetBundles)
			{
				if (!Application.isPlaying)
					AssetBundleManager.UnloadAll();

				// The bundle folder is created if it is missing, so GetFiles never fails on a
				// missing path.
				string localBundleDir = gtHelpers.PathCombine(Application.dataPath, directory);
				if (!IODirectory.Exists(localBundleDir))
				{
					IODirectory.CreateDirectory(localBundleDir);
				}

				System.IO.DirectoryInfo localBundleInfo = new System.IO.DirectoryInfo(localBundleDir);
				System.IO.FileInfo[] localBundles = localBundleInfo.GetFiles(extension);
				for (int i = 0; i < localBundles.Length; ++i)
				{
					// Local bundles are added with version 0 and a file URL. A bundle already held
					// at that URL and version is not added again.
					gtBundleDef def = new gtBundleDef("file://" + localBundles[i].ToString(), 0);
					if (!AssetBundleManager.HasBundle(def.url, def.version))
					{
						WWW req = new WWW(def.url);
						StartCoroutine(AddLocalBundleWhenDone(def, req));
					}
				}
			}
		}

		private IEnumerator AddLocalBundleWhenDone(gtBundleDef def, WWW req)
		{
			yield return req;
			AssetBundleManager.AddBundle(def, req.assetBundle);
		}

		protected virtual bool OnLoad()
		{
			return true;
		}

		protected virtual void UpdateCheckCallback(bool success, int numAssets, string updateTitle, string updateMsg, object appJSONNode)
		{

		}

		#endregion

		#region Scene Change

		protected virtual void BeginSceneTransition(string sceneName)
		{
			// While a fade-out is already running, further requests are ignored, so one transition
			// cannot be started twice.
			if (transitionType == TransitionType.FadeOut)
			{
				return;
			}

			if (gtStaticComponent<gtRewardManager>.Exists())
			{
				gtStaticComponent<gtRewardManager>.Instance.TriggerAllRewards();
			}

			// Must be set before OnFadeOutComplete runs, because that method only starts the scene
			// change while the type is FadeOut.
			transitionType = TransitionType.FadeOut;
			targetSceneToLoad = sceneName;

			// if no transition object exists, go right into load
			if (transitionObject == null || !doFade)
			{
				// With no fade, the scene change starts at once within this call.
				OnFadeOutComplete(null);
				return;
			}

			transitionObject.image.gameObject.SetActive(true);

			// transitionDuration is in seconds and the tweener takes milliseconds, so the default
			// 1.0 becomes 1000.
			gtTweener.AddTween(
				transitionObject, 
				transitionInfo.transitionDuration * 1000f,
				gtTweener.EProgressStyle.EaseInOut,
				true)
				.TweenAlpha(1f, 0f)
				.WithCallback(OnFadeOutComplete, null);
		}

		public void FadeOutScreen(float duration, gtTweenObject.TweenCallbackFunction onComplete)
		{
			transitionObject.image.gameObject.SetActive(true);

			gtTweener.AddTween(
				transitionObject,
				duration * 1000f,
				gtTweener.EProgressStyle.EaseInOut,
				true)
				.TweenAlpha(1f, 0f)
				.WithCallback(onComplete, null);
		}

		protected virtual void FinishSceneTransition()
		{
			// FadeIn lets a new BeginSceneTransition start while this fade-in is still running.
			transitionType = TransitionType.FadeIn;

			// if no transition object exists, go right into load
			if (transitionObject == null || !doFade)
			{
				OnFadeInComplete(null);
				return;
			}

			transitionObject.image.gameObject.SetActive(true);

			gtTweener.AddTween(
				transitionObject,
				transitionInfo.transitionDuration * 1000f,
				gtTweener.EProgressStyle.EaseInOut,
				true)
				.TweenAlpha(0f, 1f)
				.WithCallback(OnFadeInComplete, null);
		}

		public void FadeInScreen(float duration)
		{
			transitionObject.image.gameObject.SetActive(true);

			gtTweener.AddTween(
				transitionObject,
				duration * 1000f,
				gtTweener.EProgressStyle.EaseInOut,
				true)
				.TweenAlpha(0f, 1f)
				.WithCallback(OnFadeInComplete, null);
		}

		protected virtual void PreSceneChange(string sceneName)
		{
			// Runs as a coroutine, so the font clearing happens a few frames after the pre-change
			// notifications below.
			StartCoroutine(ClearAllFontCharacterData());

			for (int i = 0; i < componentList.Count; ++i)
			{
				componentList[i].OnPreSceneChange(sceneName);
			}
		}
		
		protected virtual void PostSceneChange(string sceneName)
		{
			for (int i = 0; i < componentList.Count; ++i)
			{
				componentList[i].OnSceneChange();
			}
		}

		protected virtual void OnFadeOutComplete(gtEvent evnt)
		{
			// Check if we've finished the transition
			if (transitionType == TransitionType.FadeOut)
			{
				// Start the scene change to the target scene
				StartCoroutine(ChangeScene(targetSceneToLoad));
				// The target was already passed to the coroutine as an argument, so clearing it
				// here does not affect the load in progress.
				targetSceneToLoad = string.Empty;
			}
			// Resetting to None lets the next BeginSceneTransition through.
			transitionType = TransitionType.None;
		}

		protected virtual void OnFadeInComplete(gtEvent evnt)
		{
			if (transitionObject != null)
			{ // May have no transition object
				// Hides the overlay once it is fully transparent so it no longer covers the
				// screen.
				transitionObject.image.gameObject.SetActive(false);
			}
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Ensures only one game manager exists, and that this game manager is call DontDestroyOnLoad
		/// </summary>
		protected bool CreateSingleton()
		{
			if (managerInstance != null && managerInstance != this)
			{
				// Is this the editor and should we swap out the managers based on chosen type?
				if (Application.isPlaying)
					return false;
				else
				{
					// In the editor, a base gtGameManager is replaced by a subclass instance,
					// never the reverse.
					if (managerInstance.GetType() == typeof(gtGameManager) && GetType() != typeof(gtGameManager))
					{
						Object.DestroyImmediate(managerInstance.gameObject);
					}
				}
			}

			// The manager survives scene loads, and so do the components parented to it.
			DontDestroyOnLoad(this);
			managerInstance = this;
			return true;
		}

		void OnUpdateCheck(bool success, int numAssets, string updateTitle, string updateMsg, object appJSONNode)
		{
			// return to main thread and update on result flags
			if (success)
			{
				assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_CheckSucceeded;
			}
			else
			{
				assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_CheckSucceeded;
			}

			UpdateCheckCallback(success, numAssets, updateTitle, updateMsg, appJSONNode);
		}

		/// <summary>
		/// Waits five frames so the new scene's Text objects exist. It then drops the cached glyph
		/// data once for each distinct font, however many Text objects share it.
		/// </summary>
		IEnumerator ClearAllFontCharacterData() {
			int waitFrames = 5;
			while (waitFrames > 0) {
				yield return new WaitForEndOfFrame();
				waitFrames--;
			}

			List<Font> clearedFonts = new List<Font>();
			Text[] textObjects = FindObjectsOfType<Text>();
			foreach (Text textObject in textObjects) {
				if (!clearedFonts.Contains(textObject.font)) {
					clearedFonts.Add(textObject.font);
					textObject.font.characterInfo = null;
				}
			}	
		}

		/// <summary>
		/// Handles the awake logic.
		/// </summary>
		private bool FirstTimeStartup( )
		{		
			// Set the instance and destory existing dupes if needed
			if (!CreateSingleton() && instance.gameObject != gameObject)
			{
				Object.DestroyImmediate(this.gameObject);
				return false;
			}

			// Set the logger to the current instance
			Logger.SetAsSingleton();

			// Little optimization because isn't FirstTimeStartup bound to the first startup, not first awake
			if (isFirstTimeStartup)
			{
				return false;
			}

			// Always awake the debug
			gtSingleton<gtDebug.gtDebugCommands>.Create();

			// Always awake the localization manager
			gtScriptableObject<gtLocalizationManager>.Create();
			gtScriptableObject<gtStringManager>.Create();

			// In non-debug builds, all debug switches are forced off regardless of what is
			// serialized.
			if (!Debug.isDebugBuild)
			{
				debugHud = null;
				wipeSave = false;
				disableAudio = false;
				skipFocusLoss = false;
				ignoreAssetBundles = false;
				force2xInEditor = false;
				disableNetwork = false;
			}
			// No exceptions, it never is the first time playing again
			isFirstTimeStartup = true;
			// The native renderer id is cast straight to GfxDeviceRenderer, so the enum order must
			// match the plugin's values.
			currentRenderer = (GfxDeviceRenderer)GetRenderingDevice();
			gtApplication.SetApplication(out mainApplication);

			// Jenova seed before our first random call
			gtHelpers.Random_Seed();

			// Prepare our device id
			gtDevice.CreateDeviceID();

			// In edit mode allow no external calls
			if (!Application.isPlaying)
			{
				gtVariableTable.Create(variableTableInfo);
			}
			else
			{
				// The buffer manager is always given at least one load buffer.
				if (loadBufferCount < 1)
					loadBufferCount = 1;

				// Setup our buffers
				gtBufferManager.Destroy();
				gtBufferManager.Create( primaryLoadBuffer, serializationBuffer, loadBufferCount );

				// Create the scene change transition objects
				if (transitionObject == null && transitionInfo.transitionObject != null && doFade)
				{
					transitionObject = Object.Instantiate(transitionInfo.transitionObject) as gtTransitionObject;
					transitionObject.transform.SetParent( transform );
				}

				// Setup global timer
				gtTimer.Create();

				// Awake tweener
				gtTweener.Create();

				// Create our static components
				CreateManagerComponents();

				// A scene name set in the inspector takes priority over the scenes' default.
				if (string.IsNullOrEmpty(defaultSceneName))
					defaultSceneName = gtGameScenes.GetDefaultScene();
			}
			// Create atlases if they can be found
			AtlasManager.Initialize(textureAtlases);

			OnFirstTimeStartup();

			return true;
		}
		
		private void DoLoading()
		{
			// Load state machine, advanced one stage per call. The stage value is stored as an int
			// so it can also hold Disabled (-1).
			switch ((EBaseGameManagerLoad_Stage)currentLoadingStage)
			{
				case EBaseGameManagerLoad_Stage.Disabled:
					{
						loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_loading_text"];

						// Generate or Get our device ID
						gtLogger.Log("managers", "LOAD_STAGE: SetDeviceID\n");
						gtHelpers.Random_Seed();

						if (!pellaNo.Utilities.PermData.VarExists("ab_group"))
						{
							// Random.Range with ints excludes the maximum, so the group is 1 to
							// maxABGroups - 1. It is written once and kept in PermData from then
							// on.
							pellaNo.Utilities.PermData.SetInt("ab_group", Random.Range(1, maxABGroups));
						}

						currentLoadingStage = (int)EBaseGameManagerLoad_Stage.LastStage;
					}
					break;
				case EBaseGameManagerLoad_Stage.SetDeviceID:
					{
						loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_loading_text"];
						assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_CheckNeeded;
						

						// Generate or Get our device ID
						gtLogger.Log("managers", "LOAD_STAGE: SetDeviceID");
						gtHelpers.Random_Seed();

						if (!PermData.VarExists("ab_group"))
						{
							// Here the group is 1 to 19, and it is also assigned only if none
							// exists yet.
							PermData.SetInt("ab_group", Random.Range(1, 20));
						}

						currentLoadingStage++;
					}
					break;
				case EBaseGameManagerLoad_Stage.CheckForUpdates:
					{
						// Without a network manager, or with networking turned off, the update
						// check and server wait are skipped.
						if (!gtStaticComponent<gtNetworkManager>.Exists() || instance.disableNetwork)
						{
							currentLoadingStage = (int)EBaseGameManagerLoad_Stage.LoadBundles;
							return;
						}

						loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_connect_text"];

						if (Debug.isDebugBuild)
						{
							AssetGroupPanel panel = FindObjectOfType<AssetGroupPanel>();
							if (panel == null)
							{
								GameObject panelObject = new GameObject("AssetGroups", typeof(AssetGroupPanel));
								panel = panelObject.GetComponent<AssetGroupPanel>();
							}

							if (panel != null)
							{
								panel.enabled = false;
								DontDestroyOnLoad(panel.gameObject);
								AssetGroupPanel.Panel = panel;
							}
						}

						if (assetUpdaterState == EAssetUpdaterState.kAssetUpdaterState_CheckNeeded)
						{
							// If the check cannot be sent, the stage stays put and the check is
							// tried again on the next call.
							if (gtStaticComponent<gtNetworkManager>.Instance.CheckForUpdates(OnUpdateCheck))
							{
								assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_Checking;
								currentLoadingStage++;
							}
							else
							{
								gtLogger.Log("managers", "Couldn't connect to server...");
							}
						}
						else
						{
							currentLoadingStage++;
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.WaitForServerResponse:
					{
						// Success is turned into Complete here, and the stage then moves on with
						// the plain loading text.
						if (assetUpdaterState == EAssetUpdaterState.kAssetUpdaterState_CheckSucceeded)
						{
							assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_Complete;
						}

						if (assetUpdaterState == EAssetUpdaterState.kAssetUpdaterState_Complete)
						{
							loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_loading_text"];
							currentLoadingStage++;
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.LoadBundles:
					{
						if (!gtStaticComponent<gtNetworkManager>.Exists() || (Debug.isDebugBuild && ignoreAssetBundles))
						{
							currentLoadingStage++;

							// Run this frame so new asset versions don't get buffered an extra frame
							gtTimer.Update();
						}
						else
						{
							// Are there any downloads that can be done, also we index location so the next stage doesn't have to deal with
							//	loading tons of apparent "empty" stuff
							if (currentAssetIndex < gtStaticComponent<gtNetworkManager>.Instance.BundleCount())
							{
								// The index is 0-based and the text is 1-based. Index 1 of 5
								// bundles shows "2" and "5".
								loadingStatusText = string.Format(gtScriptableObject<gtStringManager>.Instance["gt_download_text"], currentAssetIndex + 1, gtStaticComponent<gtNetworkManager>.Instance.BundleCount());

								if (currentAssetDownload == null)
								{
									currentAssetDownload = gtStaticComponent<gtNetworkManager>.Instance.LoadBundle(currentAssetIndex, out currentBundleDef);
									// The index moves forward as soon as a download starts, so
									// each bundle is requested only once.
									currentAssetIndex++;
								}

								if (currentAssetDownload == null)
								{
									// Run this frame so if load is too quick no weird artifacs appear
									gtTimer.Update();
								}
							}
							currentLoadingStage++;
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.WaitForBundles:
					{
						if (!gtStaticComponent<gtNetworkManager>.Exists() || (Debug.isDebugBuild && ignoreAssetBundles))
						{
							currentLoadingStage++;

							// Run this frame so new asset versions don't get buffered an extra frame
							gtTimer.Update();
						}
						else
						{
							if (currentAssetDownload == null)
							{
								loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_loading_text"];
								currentLoadingStage++;
								return;
							}

							// Wait for download to finish
							if (currentAssetDownload.isDone)
							{
								// This flag makes CheckGameManagerUpdate restart the manager so
								// components reload from the new bundles.
								hasDownloaded = true;
								AssetBundleManager.AddBundle(currentBundleDef, currentAssetDownload.assetBundle);

								// Jump back to stage request next asset
								currentLoadingStage = (int)EBaseGameManagerLoad_Stage.LoadBundles;
								currentAssetDownload = null;
								currentBundleDef = null;
							}
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.FetchWebBuild:
					{
						if (!loadedWebBuild && !instance.disableNetwork)
						{
							// The stage is set before the coroutine starts, so the next call waits
							// here. Only the coroutine and the bundle callbacks move it on from
							// WaitingForWebBuild.
							currentLoadingStage = (int)EBaseGameManagerLoad_Stage.WaitingForWebBuild;
							StartCoroutine(FetchWebBuildAssetBundles());
						}
						else
						{
							currentLoadingStage = (int)EBaseGameManagerLoad_Stage.CheckGameManagerUpdate;
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.WaitingForWebBuild:
					{
						loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_fetch_web_build"];
					}
					break;
				case EBaseGameManagerLoad_Stage.CheckGameManagerUpdate:
					{
						if (!gtStaticComponent<gtNetworkManager>.Exists())
						{
							currentLoadingStage++;

							// Run this frame so new asset versions don't get buffered an extra frame
							gtTimer.Update();
							return;
						}

						// Do we need to restart for re-initialization?
						if (hasDownloaded)
						{
							loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_appy_text"];
							Restart(true);
							hasDownloaded = false;
							loadingStatusText = gtScriptableObject<gtStringManager>.Instance["gt_loading_text"];
						}
						else
						{
							currentAssetIndex = 0;	// Reset the download asset index
							currentLoadingStage++;
						}
					}
					break;
				case EBaseGameManagerLoad_Stage.LastStage:
				default:
					{
						// Are we done overall?
						if (OnLoad())
						{
							FinishLoading();
						}
					}
					break;
			}
		}

		private string MakeBaseWebBuildURL()
		{
			string serverAddress = gtStaticComponent<gtNetworkManager>.Instance.webBuildServerAddress;
			string dir = PlayerPrefs.GetString("webBuildFolder");

			if (serverAddress[serverAddress.Length - 1] != '/')
			{
				serverAddress += '/';
			}

			if (dir[dir.Length - 1] != '/')
			{
				dir += '/';
			}

			return serverAddress + dir;
		}

		private IEnumerator FetchWebBuildAssetBundles()
		{
			while (!Caching.ready)
			{
				yield return null;
			}

			// Fetch Server Bundles
			if (!string.IsNullOrEmpty(gtStaticComponent<gtNetworkManager>.Instance.webBuildServerAddress) && !string.IsNullOrEmpty(PlayerPrefs.GetString("webBuildFolder")))
			{
				string baseURL = MakeBaseWebBuildURL();
				string texturl = baseURL + "unitybundles.txt";

				gtRequest bundleRequest = gtRequest.GetRequestGameObject("webbuild_network_object");
				bundleRequest.Init(5.0f, true, true);
				bundleRequest.SetUrl(texturl);
				bundleRequest.CallOnComplete += BundleListCb;
				bundleRequest.Send(string.Empty);
			}
			else
			{
				currentLoadingStage = (int)EBaseGameManagerLoad_Stage.CheckGameManagerUpdate;
			}
		}

		private void BundleListCb(gtResponse response)
		{
			if (response.StatusCode != 200 || string.IsNullOrEmpty(response.ResponseString))
			{
				currentLoadingStage = (int)EBaseGameManagerLoad_Stage.CheckGameManagerUpdate;
				return;
			}

			string fileList = response.ResponseString;
			// The list file is separated by semicolons. Only .unity3d and .unitylevel entries are
			// downloaded, and every other entry is skipped.
			string[] bundleNames = fileList.Split(';');
			string baseURL = MakeBaseWebBuildURL();

			for (int i = 0; i < bundleNames.Length; ++i)
			{
				if (bundleNames[i].EndsWith(".unity3d") || bundleNames[i].EndsWith(".unitylevel"))
				{
					numDownloadingBundles++;
					StartCoroutine(DownloadWebBuildBundle(baseURL + bundleNames[i]));
				}
			}
		}

		private IEnumerator DownloadWebBuildBundle(string url)
		{
			// The webBuildVersion pref is the cache version, so a changed value downloads the
			// bundle again instead of reading the cached copy.
			WWW webBundle = WWW.LoadFromCacheOrDownload(url, PlayerPrefs.GetInt("webBuildVersion"));

			yield return webBundle;

			// Counted down whether the download worked or not, so the last download to finish
			// always moves loading on.
			numDownloadingBundles--;

			if (!string.IsNullOrEmpty(webBundle.error))
			{
				gtLogger.LogError("manager", "Failed to fetch web bundle, url: \"{0}\", error: {1}", url, webBundle.error);

				// A failed bundle is logged and skipped. The stage only advances once no downloads
				// are left.
				if (numDownloadingBundles <= 0)
					currentLoadingStage = (int)EBaseGameManagerLoad_Stage.CheckGameManagerUpdate;
			}
			else
			{
				AssetBundleManager.AddBundle(new gtBundleDef(url, PlayerPrefs.GetInt("webBuildVersion")), webBundle.assetBundle);
				loadedWebBuild = true;
				hasDownloaded = true;

				if (numDownloadingBundles <= 0)
					currentLoadingStage = (int)EBaseGameManagerLoad_Stage.CheckGameManagerUpdate;
			}
		}

		private void CreateManagerComponents()
		{
			// Tracked global static components
			componentList = new List<IGtComponent>();
			updatableComponentList = new List<IGtComponent>();

			// Create the static components		
			gtNetworkManager netman = null;
			// Components are created in a fixed order. The serialization manager loads its save
			// before the variable table, audio and game components exist.
			CreateComponent<gtNetworkManager>( networkManager, out netman  );
			if( netman != null )
			{
				netman.transform.SetParent( transform );
				AddGtComponent(netman);
			}

			gtSerializationManager serializationmanager = null;
			CreateComponent<gtSerializationManager>( serializationManager, out serializationmanager );
			// With no serialization prefab set, a binary serialization manager is created instead.
			if (serializationmanager == null)
			{
				serializationmanager = gtBinarySerializationManager.CreateSerializationManager();
			}
			if( serializationmanager != null )
			{
				serializationmanager.transform.parent = transform;

				if( Debug.isDebugBuild )
				{
					wipeSave = false;
				}

				serializationmanager.Load();
				AddGtComponent(serializationmanager);
			}

			// Create our gtValueTable, editor run will have been created in the Awake
			gtVariableTable.Create( variableTableInfo );

			AudioManager audiomanager = null;
			CreateComponent<AudioManager>( audioManager, out audiomanager );
			if (audiomanager != null)
			{
				audiomanager.transform.SetParent(transform);
				AddGtComponent(audiomanager);

				if (Debug.isDebugBuild && disableAudio)
				{
					audiomanager.SoundOff();
				}
			}

			QuestImporter questimporter = null;
			CreateComponent<QuestImporter>(questImporter, out questimporter);
			if (questimporter == null)
			{
				gtLogger.LogWarning("managers", "Quest Importer static component is not attached to the game manager.");
			}
			else
			{
				questimporter.transform.SetParent(transform);
				AddGtComponent(questimporter);
			}

			gtAnalyticsManager analyticsmanager = null;
			CreateComponent<gtAnalyticsManager>( analyticsManager, out analyticsmanager );
			if( analyticsmanager == null )
			{
				gtLogger.LogWarning("managers", "Analytics Manager static component is not attached to the game manager." );
			}
			else
			{
				analyticsmanager.transform.parent = transform;
				AddGtComponent(analyticsmanager);
			}

			gtTaskManager taskmanager = null;
			CreateComponent<gtTaskManager>(taskManager, out taskmanager);
			if (taskmanager == null)
			{
				gtLogger.LogWarning("managers", "Task Manager static component is not attached to the game manager.");
			}
			else
			{
				taskmanager.transform.parent = transform;
				AddGtComponent(taskmanager);
			}

			gtProjectManager projectmanager = null;
			CreateComponent<gtProjectManager>(projectManager, out projectmanager);
			if (projectmanager == null)
			{
				gtLogger.LogWarning("managers", "Project Manager static component is not attached to the game manager.");
			}
			else
			{
				projectmanager.transform.parent = transform;
				AddGtComponent(projectmanager);
			}
			// Empty slots in additionalComponents are skipped. A slot that fails to create is
			// logged and skipped.
			for (int i = 0; i < additionalComponents.Length; i++)
			{
				if (additionalComponents[i] == null)
					continue;

				gtComponent component = null;
				CreateComponent<gtComponent>(additionalComponents[i], out component);
				if (component != null)
				{
					component.transform.SetParent(transform);
					AddGtComponent(component);
				}
				else
				{
					Debug.LogError("Failed to load " + additionalComponents[i].name + " component.");
				}
			}

			// Done!
		}

		/// <summary>
		/// A bundle asset with the prefab's name takes priority over the prefab itself. A null
		/// prefab gives a null result.
		/// </summary>
		private void CreateComponent<T>(T prefab, out T result) where T : gtComponent
		{
			if (prefab == null)
			{
				result = null;
				return;
			}

			result = AssetBundleManager.LoadFile<T>(prefab.name);

			if (result == null && prefab != null)
			{
				result = Instantiate(prefab);
			}
		}

		private void OnComponentDestroyed(gtEvent evnt)
		{
			// Removes the reporting component, then sweeps out any entries Unity now treats as
			// null because their objects were destroyed.
			componentList.Remove((IGtComponent)evnt.UserData);
			updatableComponentList.Remove((IGtComponent)evnt.UserData);

			bool found = false;
			// The scan starts over after each removal, because RemoveAt shifts the later indices.
			while (!found)
			{
				found = true;
				for (int i = 0; i < componentList.Count; ++i)
				{
					if (componentList[i] == null)
					{
						found = false;
						componentList.RemoveAt(i);
						break;
					}
				}
			}

			found = false;
			while (!found)
			{
				found = true;
				for (int i = 0; i < updatableComponentList.Count; ++i)
				{
					if (updatableComponentList[i] == null)
					{
						found = false;
						updatableComponentList.RemoveAt(i);
						break;
					}
				}
			}
		}

		private void AddGtComponent(IGtComponent component)
		{
			componentList.Add(component);
			// Every tracked component reports its own destruction, which keeps both lists in step.
			component.EventHandler.AddCallback(EObjectEvent_Type.Destroyed, OnComponentDestroyed, null, true);
		}

		#endregion

		#region Debugging

		[HideInInspector]
		public gtLogger Logger = new gtLogger();
		[HideInInspector]
		public gtDebug.DebugHud debugHud;
		[HideInInspector]
		public bool wipeSave;
		[HideInInspector]
		public bool disableAudio;
		[HideInInspector]
		public bool skipFocusLoss = true;
		[HideInInspector]
		public bool ignoreAssetBundles;
		[HideInInspector]
		public bool force2xInEditor;
		[HideInInspector]
		public bool disableNetwork;
		#endregion Debugging

		#region Unity Editor

		[HideInInspector]
		public Vector2 threshold2x = new Vector2(1920, 1080);
		[HideInInspector]
		public TextureAtlasInfo[] textureAtlases;
		[HideInInspector]
		public STransitionInfo transitionInfo;
		[HideInInspector]
		public VariableTableInfo variableTableInfo = new VariableTableInfo();

		#region Memory

		[HideInInspector]
		public BufferInfo primaryLoadBuffer;
		[HideInInspector]
		public BufferInfo secondaryLoadBuffer;
		[HideInInspector]
		public BufferInfo serializationBuffer;

		#endregion // Memory

		[HideInInspector]
		public string[] currencyTypes = new string[0];
		[HideInInspector]
		public int loadBufferCount = 1;
		/// <summary>
		/// Upper bound, excluded, for the group number picked in the Disabled stage.
		/// </summary>
		[HideInInspector]
		public int maxABGroups = 20;
		[HideInInspector]
		public bool doFade = true;

		#region Static Components

		#region REQUIRED
		[HideInInspector]
		public gtNetworkManager networkManager;
		#endregion REQUIRED

		#region Optional

		[HideInInspector]
		public AudioManager audioManager;
		[HideInInspector]
		public gtSerializationManager serializationManager;
		[HideInInspector]
		public gtAnalyticsManager analyticsManager;
		[HideInInspector]
		public QuestImporter questImporter;
		[HideInInspector]
		public gtTaskManager taskManager;
		[HideInInspector]
		public gtProjectManager projectManager;

		#endregion // Optional 

		#endregion Static Components 

		[HideInInspector]
		public gtComponent[] additionalComponents = new gtComponent[0];
		[SerializeField, HideInInspector]
		protected string loadSceneName;
		[SerializeField, HideInInspector]
		protected string defaultSceneName;

		[System.Serializable]
		public class STransitionInfo
		{
			public gtTransitionObject transitionObject;
			public gtTweener.EProgressStyle tweenProgressStyle = gtTweener.EProgressStyle.EaseInOut;
			/// <summary>
			/// In seconds. The tweener is given this value times 1000.
			/// </summary>
			public float transitionDuration = 1.0f;
			public bool useFixedGameTime = true;
		}

		#endregion

		#region Protected

		public static Location currentLocation;

		protected bool isGameManagerLoading = true;

		protected string loadingStatusText = "Loading...";

		protected int currentLoadingStage = 0;

		// Reference to debug output sheets
		[System.NonSerialized]
		protected gtDebug.DebugHud debugHudObject;

		// Reference to scene transition object
		[System.NonSerialized]
		protected gtTransitionObject transitionObject = null;

		[System.NonSerialized]
		protected EAssetUpdaterState assetUpdaterState = EAssetUpdaterState.kAssetUpdaterState_None;

		[System.NonSerialized]
		protected string targetSceneToLoad = string.Empty;
		[System.NonSerialized]
		protected TransitionType transitionType = TransitionType.None;

		#endregion Protected

		#region Unity Components?

		private static gtGameManager managerInstance;
		private List<IGtComponent> componentList;
		private List<IGtComponent> updatableComponentList;
		private gtApplication mainApplication;

		#endregion Unity Components? 

		#region Networking Bundles

		private gtBundleDef currentBundleDef;
		private WWW currentAssetDownload;

		private int currentAssetIndex = 0;

		private bool isFirstTimeStartup = false;

		private bool canCheckFocus = false;
		private bool hasDownloaded = false;
		private bool loadedWebBuild = false;
		private int numDownloadingBundles = 0;

		#endregion // Networking Bundles

		private GfxDeviceRenderer currentRenderer = GfxDeviceRenderer.kGfxRendererNull;
		private gtPlayerBase playerData = null;
		private gtEventHandler eventHandler;
	}
}
