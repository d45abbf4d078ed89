/// <summary>
/// File:KwSystemManager.cs
/// Description:Class this used to make a relationship between server-side and client-side.
/// Created:2014/07/18
/// </summary>

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Sollevik;
using pellaNo.Manager;
using BestHTTP;
using SimpleJSON;
using pellaNo;
using pellaNo.Objects;
using MiniJSON;
using pellaNo.Variable;
using JsonFx;

/// <summary>
/// KwSystemManager class to connect to server.
/// </summary>

public class KwSystemManager : MonoBehaviour {
	/// <summary>
	/// The singleton instance of the KwSystemManager class, to referance in another of classes.
	/// </summary>
	public static KwSystemManager Instance {get;set;}                       // Instance

	/// <summary>
	/// Created lazily by the first StartPostTweet call and then reused; each call sets its own
	/// message and screenshot.
	/// </summary>
	private KwTwitter kwTwitter;
	/// <summary>
	/// The one KwServerRequest shared by every server call. Each method clears it and fills in
	/// method, category, action, path parameters and query values, then starts its SendRequest
	/// coroutine on it.
	/// </summary>
	private KwServerRequest request;	
	/// <summary>
	/// Stored by StartPostTweet so that the tweet flow can reach them from later callbacks.
	/// ConnectTwitter retries PostTweet with these fields and OnTweetComplete reports through them,
	/// because neither gets the callbacks passed as arguments.
	/// </summary>
	private System.Action TwitterSucessCallback;
	private System.Action<int, string> TwitterErrorCallback;
	
	// Awake
	private void Awake()
	{
		// Other classes reach the server calls through Instance, so it must be set before any of
		// them runs. OnDestroy sets it back to null.
		Instance = this;
		// Keeps this object and its pending coroutines alive across scene loads. The server calls
		// run as coroutines on this MonoBehaviour.
		DontDestroyOnLoad(this);
		// Created once here. Calling any request method before Awake has run would find this field
		// null.
		request = new KwServerRequest();
	}
	
	/// <summary>
	/// Each wrapper lambda checks its caller's delegate for null. A caller can pass null for
	/// outcomes it does not care about, and that outcome is then ignored.
	/// </summary>
	public void AuthenticateBridge(System.Action<Session> OnLoginSuccess, System.Action OnLoginCancel, System.Action<Error> OnLoginError) {
		// The connection is initialized on the request object before Authorize runs.
		request.InitConnection();
		request.Authorize(
			onSuccess : (session) => { if(OnLoginSuccess != null) OnLoginSuccess(session); },
			onCancel: () => { if(OnLoginCancel != null) OnLoginCancel(); },
			onError: (err) => { if(OnLoginError != null) OnLoginError(err); }
		);
	}
	
	// Send request to server
	private void SendRequest(HTTPMethods method, string category, string action, System.Action<KwServerResponse> OnComplete, System.Action<KwServerResponse> OnError, System.Action<System.Exception> OnException) 
	{
        // Clear runs first so that parameters or query values left by an earlier call are not sent
        // again. Method, category and action are then set on the shared request, and the coroutine
        // is started on this component.
        request.Clear();
        request.Method = method;
        request.Category = category;
        request.Action = action;
		StartCoroutine(
			request.SendRequest(
                onSuccess : OnComplete,
                onError : OnError,
                onException: OnException
			)
		);
	}
	
	public void AuthemticateUser(System.Action<KwServerResponse> OnComplete, System.Action<KwServerResponse> OnError, System.Action<System.Exception> OnException)
	{
		// Posts to the "global" category with action "initialize". The callbacks are passed
		// through without being wrapped.
		SendRequest(HTTPMethods.Post, "global", "initialize", OnComplete, OnError, OnException);
	}

    public void RegisterUser(System.Action<KwServerResponse> OnComplete, System.Action<KwServerResponse> OnError, System.Action<System.Exception> OnException)
    {
        // The action is null, so only the "register" category is given for this PUT.
        SendRequest(HTTPMethods.Put, "register", null, OnComplete, OnError, OnException);
    }
	
	public void GetAllMasterData(System.Action<KwServerResponse> OnSucess, System.Action<KwServerResponse> OnError, System.Action<System.Exception> OnException)
	{
		// The success callback is wrapped in a null check. OnError and OnException are passed
		// through as given.
		SendRequest(HTTPMethods.Get, "master", "all", (response) => {
			if(OnSucess!=null) OnSucess(response);
		}, OnError, OnException);
	}
	
	public void SyncVariables(System.Action<KwServerResponse> OnSuccess, System.Action<KwServerResponse> OnError, System.Action<System.Exception> OnException)
	{
		// The same endpoint is used by SyncSaveData and RestartGame. They download server state
		// and apply it with InitializeSyncValues.
		SendRequest(HTTPMethods.Post, "global", "sync", OnSuccess, OnError, OnException);
	}
	
	/// <summary>
	/// Replaces the local variable table with the server's values. Keys must parse as integers: for
	/// example, key "12" with value 3 becomes SetValue(12, 3). A key such as "abc" is only logged
	/// and skipped.
	/// </summary>
	void ReplaceVariables(Dictionary<string, object> variables)
	{
		// A fresh table is created before any value is written. Variables missing from the server
		// dictionary therefore do not keep their old local values.
		gtVariableTable.Create(new VariableTableInfo());
		
		foreach (var key in variables.Keys) {
			int numericKey;
    		bool isNumeric  = int.TryParse(key, out numericKey);
    		if(isNumeric) 
			{
				// Convert.ToInt32 throws on a value that cannot be converted. The exception leaves
				// this loop part-way, and InitializeSyncValues catches and logs it.
				gtVariableTable.SetValue(numericKey, System.Convert.ToInt32(variables[key]));
			} else {
				Debug.LogWarning("Invalid Value Detected ="+key);
			}
		}
		
		// clear action queue
		PlayerPrefs.DeleteKey("actionQueue");
		// The stored action queues are removed once the server values are in place. After that,
		// MarkForSave(false) is called on the game manager.
		PlayerPrefs.DeleteKey("actionCallbackQueue");
		PlayerPrefs.Save();
		KwGameManager.Instance.MarkForSave(false);
	}
	
	/// <summary>
	/// Each key is a quest id mapped to a dictionary holding "ts" and "goals". The timestamp must
	/// fit a uint, and goals must already be a bool array, or the conversion or cast throws.
	/// </summary>
	void ReplaceQuest(Dictionary<string, object> variables)
	{
		foreach (var key in variables.Keys) {
			string questId = key;
			Dictionary<string, object> questEntry = (Dictionary<string, object>)variables[key];
			uint timestamp = System.Convert.ToUInt32(questEntry["ts"]);
			bool[] goalStates = (bool[])questEntry["goals"];
			// Each quest is restarted through the quest manager with its server timestamp and its
			// goal states.
			gtSingleton<QuestDataManager>.Instance.RestartQuest(questId, timestamp, goalStates);
		}
	}
	
	/// <summary>
	/// Each key is a project id. Its entry holds "ts", "progress" and a "partner" array of
	/// dictionaries with "type", "id" and "scene_name" fields.
	/// </summary>
	void ReplaceProject(Dictionary<string, object> variables)
	{
		foreach (var key in variables.Keys) {
			string projectId = key;
			Dictionary<string, object> projectEntry = (Dictionary<string, object>)variables[key];
			uint timestamp = System.Convert.ToUInt32(projectEntry["ts"]);
			int progress = System.Convert.ToInt32(projectEntry["progress"]);
			object[] partner = (object[])projectEntry["partner"];
			
			List<KwProjectPartner> listPartner = new List<KwProjectPartner>();
			// Every element of the partner array is cast to a dictionary. An element of any other
			// type throws and ends the whole project sync.
			foreach (Dictionary<string, object> partnerBuff in partner) {
			    KwProjectPartner projectPartner = new KwProjectPartner();
				projectPartner.type = Convert.ToString(partnerBuff["type"]);
				projectPartner.uid = Convert.ToInt32(partnerBuff["id"]);
				projectPartner.scene_name = Convert.ToString(partnerBuff["scene_name"]);
			    listPartner.Add(projectPartner);
			}
			
			// The project is restarted with the partner list built above. An empty partner array
			// gives an empty list.
			gtStaticComponent<gtProjectManager>.Instance.RestartProject(projectId, timestamp, progress, listPartner);
		}
	}
	
	
	/// <summary>
	/// Used to sync variables.
	/// </summary>
	public void InitializeSyncValues(Dictionary<string, object> contents, Action onCompleteSync)
	{
		// Each of the three sections sits in its own try block. A failure in "variable" is logged
		// and does not stop "quest" or "project" from being applied.
		try {
			// Unlike quest and project, "variable" is read without a ContainsKey check. If the key
			// is absent, the KeyNotFoundException is caught and logged below.
			string variableJsonString = MiniJSON.Json.Serialize(contents["variable"], true);
			// The value is serialized with MiniJSON and parsed again with SimpleJSON only to read
			// Count. For example, an empty object "{}" gives Count 0, and ReplaceVariables is not
			// called.
			JSONNode variableNode = SimpleJSON.JSON.Parse(variableJsonString);
			if (variableNode.Count > 0) {
				Dictionary<string, object> variable = (Dictionary<string, object>)contents["variable"];
				ReplaceVariables(variable);
			}
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
		
		//Replace key json save_quest
		try {
			if(contents.ContainsKey("quest"))
			{
				// Same Count test as for variables. An empty quest object leaves the active quests
				// as they are, which SyncSaveData has already cleared.
				string questJsonString = MiniJSON.Json.Serialize(contents["quest"], true);
				JSONNode questNode = SimpleJSON.JSON.Parse(questJsonString);
				if (questNode.Count > 0) {
					Dictionary<string, object> questDict = (Dictionary<string, object>)contents["quest"];
					ReplaceQuest(questDict);
				}
			}
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
		
		// sync project variables
		try {
			if(contents.ContainsKey("project"))
			{
				string projectJsonString = MiniJSON.Json.Serialize(contents["project"], true);
				JSONNode projectNode = SimpleJSON.JSON.Parse(projectJsonString);
				if (projectNode.Count > 0) {
					Dictionary<string, object> projectDict = (Dictionary<string, object>)contents["project"];
					ReplaceProject(projectDict);
				}
			}
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
		
		// Called even when every section failed, so the caller always continues after a sync
		// attempt.
		if(onCompleteSync != null) {
			onCompleteSync.Invoke();
		}
	}
	
	/// <summary>
	/// Downloads server state and replaces the local save with it. The success path clears local
	/// quests, hints, projects, UI and action queues first, and only then applies the response
	/// through InitializeSyncValues.
	/// </summary>
	public void SyncSaveData(System.Action onCompleteSync)
	{
		SyncVariables((response) => {
			// Local save data, active quests, hints and project instances are all cleared before
			// the new values arrive. Stale local entries therefore cannot mix with the server's
			// data.
			gtSerializationManager.WipeSave();
			gtSingleton<QuestDataManager>.Instance.GetActiveQuests().Clear();
			gtSingleton<HintDataManager>.Instance.GetActiveQuests().Clear();
			gtStaticComponent<gtProjectManager>.Instance.ProjectInstances.Clear();
			gtSingleton<QuestUIManager>.Instance.OutsideCleanup();
			gtSingleton<HintUIManager>.Instance.OutsideCleanup();
				// The two PlayerPrefs queues are set to empty strings and saved before the server
				// values are applied.
				PlayerPrefs.SetString("actionQueue", string.Empty);
				PlayerPrefs.SetString("actionCallbackQueue", string.Empty);
				PlayerPrefs.Save();
			
			// The cast assumes the response content is a JSON object. Any other shape throws here
			// inside the success callback.
			Dictionary<string, object> contents = (Dictionary<string, object>)response.Content;
			InitializeSyncValues(contents, onCompleteSync);
		}, (response) => { 
			// When error we must re-try sync until sync success
			// this will to be game stuck until sync success
			SyncSaveData(onCompleteSync);
		}, (exception) => {
			// When exception occur we must re-try sync
			// this will to be game stuck until sync success
			SyncSaveData(onCompleteSync);});
	}
	
	/// <summary>
	/// Restart the game
	/// </summary>
	public void RestartGame()
	{
		// Shows a modal dialog whose confirm handler runs a full sync and then quits the
		// application. The sync is only attempted after the user presses OK.
		HudController.GetInstance().ShowModalDialog("通信障害", 
				"通信障害が発生したため\n" +
				"アプリを終了します\n\n" +
				"再度起動してください",
				delegate(object a) {
					// This sync path clears quests and projects but leaves hint data and the quest
					// or hint UI untouched.
					SyncVariables((response) => {
						gtSerializationManager.WipeSave();
						gtSingleton<QuestDataManager>.Instance.GetActiveQuests().Clear();
						gtStaticComponent<gtProjectManager>.Instance.ProjectInstances.Clear();
							PlayerPrefs.SetString("actionQueue", string.Empty);
							PlayerPrefs.SetString("actionCallbackQueue", string.Empty);
							PlayerPrefs.Save();
						Dictionary<string, object> contents = (Dictionary<string, object>)response.Content;
						InitializeSyncValues(contents, () => { //Call Back
							// Runs after InitializeSyncValues has finished. It sets variable
							// "HasSaveData" to 1 and calls MarkForSave(false) before the fade
							// begins.
							gtVariableTable.SetValue("HasSaveData", 1);
							KwGameManager.Instance.MarkForSave(false);
							
							// The application quits when the three-second fade-out finishes.
							KwGameManager.Instance.FadeOutScreen(3f, delegate(gtTweenEvent pEvent) {
					            UnityEngine.Application.Quit();
					        });
						});
					}, (response) => { 
						// On an error response or an exception, RestartGame is called again. This
						// shows the dialog again, so each retry waits for the user to press OK.
						RestartGame();
					}, (exception) => { 
						RestartGame();
					});
				}
				,null
				,"OK");
	}
	
	/// <summary>
	/// Used to get information of a player with user ID.
	/// </summary>
	/// <param name="OnSuccess"> is a <see cref="System.Action"/>.</param>
	/// <param name="OnError"> is a <see cref="System.Action<KwServerResponse>"/>.</param>
	public void GetUserInfo(bool isGetMyName, int userId, Action<KwPlayerDataModel> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// Delegates to GetMultiUserInfo with the single id as the id string and passes the first
		// entry of the returned list to OnSucess. OnSucess is called without a null check, and
		// isGetMyName is not read.
		GetMultiUserInfo(userId.ToString(), (lstPlayer) => {
			OnSucess(lstPlayer[0]);
		},OnError, OnException);
	}
	
	/// <summary>
	/// Used to get information of multi player with list user ID.
	/// </summary>
	/// <param name="OnSuccess"> is a <see cref="System.Action"/>.</param>
	/// <param name="OnError"> is a <see cref="System.Action<KwServerResponse>"/>.</param>
	public void GetMultiUserInfo(string lstUserIdString, Action<List<KwPlayerDataModel>> OnSuccess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// An empty id string sends nothing. OnSuccess is called at once with an empty list, so
		// callers can pass an empty selection without a round trip.
		if(!lstUserIdString.Equals(string.Empty))
		{
	        request.Method = HTTPMethods.Get;
	        request.Clear();
	        request.Category = "account";
	        request.Action = "user";
			// The id string is added as a single path parameter, exactly as the caller built it.
			request.Parameters.Add(lstUserIdString);
	        StartCoroutine(
				request.SendRequest(response => {
					List<KwPlayerDataModel> lstPlayer = KwPlayerDataHandler.GetListPlayerInfo(response.Content);
					if (OnSuccess != null) OnSuccess(lstPlayer);
				}, OnError, OnException));
		}
		else
		{
			if (OnSuccess != null) OnSuccess(new List<KwPlayerDataModel>() );
		}
	}
	
		
	/// <summary>
	/// Get user Name by user id.
	/// </summary>
	public void GetUserNameByUserId(int userId, Action<string> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// Method is set before Clear here, while SendRequest sets it after Clear.
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "account";
        request.Action = "user_name";
		request.Parameters.Add(userId.ToString());
        StartCoroutine(request.SendRequest(
				response => {
					// The content must be a dictionary with a "name" entry. Convert.ToString turns
					// a null name into an empty string.
					Dictionary<string, object> responseBody = (Dictionary<string, object>)response.Content;
					string playerName = Convert.ToString(responseBody["name"]);
					if (OnSucess != null) OnSucess(playerName);
				}, 
				OnError, OnException));
	}
	
	
	/// <summary>
	/// Set Player Name
	/// </summary>
	public void SetPlayerName(string name, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Put;
        request.Clear();
        request.Category = "account";
        request.Action = "user_name";
		// The new name travels as query value "name" on a PUT to account/user_name. The success
		// callback receives no data.
		request.Query["name"] = name;
        StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();
				}, 
				OnError, OnException));
	}

    /// <summary>
    /// Get Avatar Closet
    /// </summary>
    public void GetAvatarCloset(string category, Action<List<KwMyAvatarClosetData>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
    {
        request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "avatar";
		request.Action = "closet";
		request.Parameters.Add(category);
        StartCoroutine(request.SendRequest(
				response => {
                    // This handler also checks IsError on the response it was given and routes
                    // such responses to OnError itself. Only a non-error response is parsed into
                    // closet data.
                    if (response.IsError) {
                        // server error case
                       if(OnError!=null) OnError(response);
                    }
                    else{
                        // Serializing the content again is used only to measure its JSON length.
                        // Short forms such as "[]", "{}" or "null" are at most four characters, so
                        // they produce an empty list without calling the handler.
                        string json = JsonFx.JsonWriter.Serialize(response.Content);
                        List<KwMyAvatarClosetData> lstAvatarCloset = null;
						if(json.Length > 4)
						{
							// The closet handler receives the requested category along with the
							// raw content.
							lstAvatarCloset = KwAvatarClosetHandler.GetListAvatarCloset(category, response.Content);
						}
						else
						{
							lstAvatarCloset = new List<KwMyAvatarClosetData>();
						}
                        if (OnSucess != null) OnSucess(lstAvatarCloset);
                    }
                }, 
				OnError, OnException));
	}
	
	
	/// <summary>
	/// Get News
	/// </summary>
	public void GetNews(int page, Action<KwNewsDataInfo> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "info";
		request.Action = "index";
		// The page number is sent as a query value. The parsed result is passed to OnSucess as a
		// KwNewsDataInfo.
		request.Query["page"] = page.ToString();
        StartCoroutine(request.SendRequest(
				response => {
					KwNewsDataInfo giftInfo = KwNewsDataHandler.GetGiftDataInfo(response.Content);
                    if (OnSucess != null) OnSucess(giftInfo);
                
                }, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Get News Notification
	/// </summary>
	public void GetNewsNotification(int from, Action<int> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "info";
		request.Action = "num";
		request.Parameters.Add(from.ToString());
        StartCoroutine(request.SendRequest(
				response => {
                    // The response content is converted straight to an int count. The from value
                    // is sent as a path parameter.
                    if (OnSucess != null) OnSucess(Convert.ToInt32(response.Content));
                }, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to get home timeline.
	/// </summary>
	public void GetHomeTimeLine(Action<List<KwFeedDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// All four timeline getters set the same category and action and differ only in the path
		// parameters they add. They then share DoFeedRequest, which sends whatever the request
		// already holds.
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "timeline";
		request.Parameters.Add("home");
		
		DoFeedRequest(OnSucess, OnError, OnException);
	}
	
	/// <summary>
	/// Used to get private timeline.
	/// </summary>
	public void GetPrivateTimeLine(Action<List<KwFeedDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "timeline";
		request.Parameters.Add("private");
		
		DoFeedRequest(OnSucess, OnError, OnException);
	}
	
	/// <summary>
	/// Used to get timeline of me
	/// </summary>
	public void GetMyMentionFeed(Action<List<KwFeedDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "timeline";
		request.Parameters.Add("mentions");
		
		DoFeedRequest(OnSucess, OnError, OnException);
	}
	
	/// <summary>
	/// Used to get timeline of user id
	/// </summary>
	public void GetTimeLineOfUserId(int userId, Action<List<KwFeedDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "timeline";
		request.Parameters.Add("user");
		// The user timeline is the only one with two path parameters: "user" followed by the id.
		request.Parameters.Add(userId.ToString());
		
		DoFeedRequest(OnSucess, OnError, OnException);
	}

	// Get Request
	private void DoFeedRequest(Action<List<KwFeedDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// Sends the request as the calling method left it and turns the response into feed models.
		// DoFeedRequest must be called only after the caller has set up the request.
		StartCoroutine(request.SendRequest(
				response => {
					List<KwFeedDataModel> lstFeed = null;
					string json = JsonWriter.Serialize(response.Content);
					// Same length test as the closet call. Content that serializes to four
					// characters or fewer, for example "[]", gives an empty feed list rather than
					// being parsed.
					if(json.Length > 4)
					{
						lstFeed = KwFeedDataHandler.GetFeedData(response.Content);
					}
					else
					{
						lstFeed = new List<KwFeedDataModel>();
					}
					if (OnSucess != null) OnSucess(lstFeed);
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to add like in the feed.
	/// </summary>
	public void PostFavorites(int feedId, Action<int, int, int, int> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Post;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "favorites";
		request.Parameters.Add(feedId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					// Four counters are read from the response object, and each must convert to an
					// int. They are passed to OnSucess in the order liked, you-got-fans,
					// she-got-fans and your-fans.
					Dictionary<string, object> responseBody = (Dictionary<string, object>)response.Content;
					int likedNum = Convert.ToInt32(responseBody["liked_num"]);
					int numYouGotFans = Convert.ToInt32(responseBody["num_you_got_fans"]);
					int numShiGotFans = Convert.ToInt32(responseBody["num_she_got_fans"]);
					int numYourFans = Convert.ToInt32(responseBody["num_your_fans"]);
					
					if (OnSucess != null) OnSucess(likedNum, numYouGotFans, numShiGotFans, numYourFans);
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to Delete feed in timeline.
	/// </summary>
	public void DeleteFeed(int feedId, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Delete;
		request.Clear();
		// Query values are cleared explicitly here as well as by Clear, before the feed id is
		// added as a path parameter.
		request.Query.Clear();
        request.Category = "bleeper";		
		request.Action = "status";
		request.Parameters.Add(feedId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();	
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to Post Feed.
	/// </summary>
	/// <param name="isReply">If set to <c>true</c>, is reply.</param>
	/// <param name="isSpotOn">If set to <c>true</c>, is spot on humor timeline</param>
	public void PostFeed(string mentions, string content, bool isReply, bool isSpotOn, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Post;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "status";
			
		// Mentions and text are sent unchanged. "spot" is always sent as "on" or "off", while "re"
		// is "1" for a reply and null otherwise.
		request.Query["mentions"] = mentions;
		request.Query["text"] = content;
		request.Query["spot"] = isSpotOn ? "on" : "off";
		request.Query["re"] = isReply ? "1" : null;
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();	
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to set following user.
	/// </summary>
	public void SetFollowingUser(int userId, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		// Follow and unfollow share the bleeper/followings route with the user id as a path
		// parameter. Only the HTTP method differs: POST here, DELETE in RemoveFollowingUser.
		request.Method = HTTPMethods.Post;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "followings";
		request.Parameters.Add(userId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();	
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to remove following user.
	/// </summary>
	public void RemoveFollowingUser(int userId, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Delete;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "followings";
		request.Parameters.Add(userId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();
				}, 
				OnError, OnException));
	}

    /// <summary>
    /// Used to get all mutual user id.
    /// </summary>
    public void GetAllMutualUserID(int userId, Action<List<KwPlayerRelationDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
    {
        request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "followings";
		// No user id is added to the path, so the followings list comes back for the request's own
		// account. The userId argument is not sent.
		request.Query["with_npc"] = "0";
		
		StartCoroutine(request.SendRequest(
				response => {
					List<KwPlayerRelationDataModel> lstRelation = null;
					string json = JsonWriter.Serialize(response.Content);
					if(json.Length > 4)
					{
						lstRelation = KwPlayerDataHandler.GetPlayerRelation(response.Content);
					}
					else
					{
						lstRelation = new List<KwPlayerRelationDataModel>();
					}
                    // The list is walked backwards so that RemoveAt does not shift entries that
                    // have not been checked yet. Only relations with IsMutual true remain.
                    for(int i = lstRelation.Count - 1; i>=0; i--)
                    {
                        if (!lstRelation[i].IsMutual) { lstRelation.RemoveAt(i); }
                    }
					if (OnSucess != null) OnSucess(lstRelation);	
				}, 
				OnError, OnException));
    }
	
	/// <summary>
	/// Used to get the NPC has subscribed.
	/// </summary>
	public void GetNPCContact(int userId, Action<List<KwPlayerRelationDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
		request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "contacts";
		// This call uses the "contacts" action and sets with_npc to "1", unlike the other relation
		// calls, which send "0".
		request.Query["with_npc"] = "1";

		StartCoroutine(request.SendRequest(
				response => {
					List<KwPlayerRelationDataModel> lstRelation = null;
					string json = JsonWriter.Serialize(response.Content);
					if(json.Length > 4)
					{
						lstRelation = KwPlayerDataHandler.GetPlayerRelation(response.Content);
					}
					else
					{
						lstRelation = new List<KwPlayerRelationDataModel>();
					}
					if (OnSucess != null) OnSucess(lstRelation);	
				}, 
				OnError, OnException));
	}
	
    /// <summary>
    /// Used to get all the person's following.
    /// </summary>
    public void GetFollowingOfUserId(int userId, Action<List<KwPlayerRelationDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
    {
        request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "followings";
		request.Query["with_npc"] = "0";
		// Following and follower lookups add the target user id as a path parameter. They return
		// the list without any mutual filter.
		request.Parameters.Add(userId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					List<KwPlayerRelationDataModel> lstRelation = null;
					string json = JsonWriter.Serialize(response.Content);
					if(json.Length > 4)
					{
						lstRelation = KwPlayerDataHandler.GetPlayerRelation(response.Content);
					}
					else
					{
						lstRelation = new List<KwPlayerRelationDataModel>();
					}
					if (OnSucess != null) OnSucess(lstRelation);	
				}, 
				OnError, OnException));
    }
	
	/// <summary>
    /// Used to get all the person's have followed.
    /// </summary>
    public void GetFollwerOfUserId(int userId, Action<List<KwPlayerRelationDataModel>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
    {
        request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "bleeper";		
		request.Action = "followers";
		request.Query["with_npc"] = "0";
		request.Parameters.Add(userId.ToString());
		
		StartCoroutine(request.SendRequest(
				response => {
					List<KwPlayerRelationDataModel> lstRelation = null;
					string json = JsonWriter.Serialize(response.Content);
					if(json.Length > 4)
					{
						lstRelation = KwPlayerDataHandler.GetPlayerRelation(response.Content);
					}
					else
					{
						lstRelation = new List<KwPlayerRelationDataModel>();
					}
					if (OnSucess != null) OnSucess(lstRelation);	
				}, 
				OnError, OnException));
    }

	/// <summary>
	/// Waits 0.3 seconds, then asks the SNS service to connect Twitter. If that succeeds, the tweet
	/// is retried through PostTweet with the callbacks stored in the fields.
	/// </summary>
	private IEnumerator ConnectTwitter() {
		yield return new WaitForSeconds(0.3f);
		ISnsService service = Service.GetService<ISnsService>();
		service.ConnectToTwitter((Model model) => {
			PostTweet(TwitterSucessCallback, TwitterErrorCallback);
		}, (Error error) => {
			// 10500 - very custom error ^^ When twitter is use to login other session another device.
			if(error.Code == 10500){
				// Both branches show a modal dialog with a single button. The general branch
				// appends the error code and message to its text.
				HudController.GetInstance().ShowModalDialog("エラー", "このアカウントはすでに、別のデバイスでログインしています\n別のアカウントでログインをお願いします", null, null, "はい");
			}
			else
			{
				HudController.GetInstance().ShowModalDialog("エラー", "Twitter連携に失敗\n[" + error.Code + "]" + error.Message, null, null, "はい");
			}
			// The stored error callback gets the SNS error's own code and message, after the
			// dialog has been shown.
			if (TwitterErrorCallback != null) TwitterErrorCallback(error.Code, error.Message);
		});
	}
	
	/// <summary>
	/// Inside this method, request is the BestHTTP request parameter and not the shared server
	/// request field. The outcome is reported only through the two stored Twitter callbacks.
	/// </summary>
	private void OnTweetComplete(HTTPRequest request, HTTPResponse response) {
		string body = response.DataAsText;
		gtLogger.Log("OnTweetComplete");
		gtLogger.Log("response: " + response);
		gtLogger.Log("TwitterSucessCallback: " + TwitterSucessCallback);
		gtLogger.Log("TwitterErrorCallback: " + TwitterErrorCallback);
		gtLogger.Log("response.IsSuccess: " + response.IsSuccess);
		gtLogger.Log("response.StatusCode: " + response.StatusCode);
		if(response.IsSuccess) {
			if(TwitterSucessCallback != null) TwitterSucessCallback();
		} else {
			// For a failed response, the body is read as JSON with an "errors" list of objects
			// that have "code" and "message". For example, two errors with codes 5 and 6 and
			// messages "a" and "b" give "[5]a\n[6]b".
			string errorMessage = string.Empty;
			if(body != string.Empty) {
				try{
					Dictionary<string, object> jsonObj = Json.Deserialize(body) as Dictionary<string, object>;
					gtLogger.Log("jsonObj: " + jsonObj);
					gtLogger.Log("jsonObj[\"errors\"]: " + jsonObj["errors"]);
					List<object> errors = (List<object>) jsonObj["errors"];
					int errorsCount = errors.Count;
					for(int i = 0; i < errorsCount; i++) {
						Dictionary<string, object> error = (Dictionary<string, object>) errors[i];
						// An entry whose message or code is null is skipped. An entry that lacks
						// either key throws instead and lands in the catch below.
						if(error["message"] != null && error["code"] != null) {
							if(errorMessage != string.Empty) {
								errorMessage += "\n";
							}
							// The code is unboxed as a long, which is the integer type MiniJSON
							// produces for whole numbers.
							long errorCode = (long) error["code"];
							// Codes 186 and 187 replace everything collected so far with a fixed
							// text instead of appending. A newline already added for an earlier
							// entry is lost in that case.
							if(errorCode == 186) {
								errorMessage = "投稿したテキストの文字数が140文字を超えています";
							} else if( errorCode == 187) {
								errorMessage = "同じ内容を連続して投稿できません";
							} else {
								errorMessage += "[" + errorCode + "]" + (string) error["message"];
							}
						}
					}
				}catch(System.Exception ex){
					// The exception text is put in front of any message collected before the
					// failure.
					errorMessage = "[Exception]" + ex.Message + "\n" + errorMessage;
				}
			}
			if(errorMessage == string.Empty) {
				// Used when the body is empty or gave no usable entries. For example, status 403
				// with message "Forbidden" gives "[403]Forbidden".
				errorMessage = "[" + response.StatusCode + "]" + response.Message;
			}
			if(TwitterErrorCallback != null) {
				// The error callback receives the HTTP status code, not a code taken from the JSON
				// errors list.
				int errorCode = response.StatusCode;
				TwitterErrorCallback(errorCode, errorMessage);
			}
		}
	}
	
	/// <summary>
	/// With no access token, PostTweet fetches the token and secret from the SNS service and then
	/// tweets. With a token it tweets at once. In both cases OnTweetComplete handles the reply.
	/// </summary>
	private void PostTweet(System.Action OnSucess, System.Action<int, string> OnError) {

		// StartPostTweet must have created kwTwitter first, since this line reads its token
		// without a null check.
		if (string.IsNullOrEmpty(kwTwitter.AccessToken)) {
			ISnsService service = Service.GetService<ISnsService>();
			service.GetTwitterInfo((UserSNS userSNS) => {
				kwTwitter.AccessToken = userSNS.getToken();
				kwTwitter.AccessTokenSecret = userSNS.getTokenSecret();
				kwTwitter.Tweet(OnTweetComplete);
			}, (Error error) => {
				// 10100 - very custom error ^^ When twitter is missing authentication token.
				if(error.Code == 10100){
					// After error 10100 the connect flow runs. It reaches PostTweet again through
					// the stored callbacks, not through the arguments given here.
					StartCoroutine(ConnectTwitter());
				}
				else
				{
					// Any other SNS error goes to the OnError passed in, and no dialog is shown.
					if (OnError != null) OnError(error.Code, error.Message);
				}
			});

		} else {
			kwTwitter.Tweet(OnTweetComplete);
		}
	}

	/// <summary>
	/// Runs once, 0.3 seconds after kwTwitter is first created. It asks kwTwitter to refresh its
	/// shortened-URL length.
	/// </summary>
	private IEnumerator RefreshTwitterShotenUrlLength() {
		yield return new WaitForSeconds(0.3f);
		kwTwitter.RefreshShotenUrlLength();
	}
    
	public void StartPostTweet(string message, Texture2D screenshot, System.Action OnSucess, System.Action<int, string> OnError) {
		gtLogger.Log("StartPostTweet start");
		// A callback is stored only when it is non-null. Passing null keeps the callback stored by
		// an earlier call instead of clearing it.
		if (OnSucess != null && OnSucess != TwitterSucessCallback) TwitterSucessCallback = OnSucess;
		if (OnError != null && OnError != TwitterErrorCallback) TwitterErrorCallback = OnError;
		gtLogger.Log("kwTwitter: " + kwTwitter);
		// Only the first call creates kwTwitter and starts the URL-length refresh. Later calls
		// reuse the same object and its access token.
		if (kwTwitter == null) {
			try {
				kwTwitter = new KwTwitter();
				gtLogger.Log("RefreshShotenUrlLength()");
				StartCoroutine(RefreshTwitterShotenUrlLength());
			} catch (System.Exception e) {
				gtLogger.LogError(e.Message);
			}
		}
		Debug.Log("message: " + message);
		// If creating kwTwitter threw, it stays null and this throws.
		kwTwitter.TweetMessage = message;
		gtLogger.Log("screenshot: " + screenshot);
		// Message and screenshot are set on the shared kwTwitter before PostTweet runs, so they
		// are the values sent by this post.
		kwTwitter.TweetScreenshot = screenshot;
		gtLogger.Log("PostTweet()");
		PostTweet(OnSucess, OnError);
	}

	public void GetTopStarRanking(int from, int length, int page, Action<List<KwLeaderboardData>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "leaderboard";		
		request.Action = "fans";
		// The from, length and page arguments are not sent. Every call asks for page "0" of
		// leaderboard/fans.
		request.Query["page"] = "0"; // 2014/08/14 Just fix page to 0
		
		StartCoroutine(request.SendRequest(
				response => {
					List<KwLeaderboardData> lstLeaderboard = null;
					string json = JsonWriter.Serialize(response.Content);
					if(json.Length > 4)
					{
						lstLeaderboard = KwLeaderboardHandler.GetListLeaderboardInfo(response.Content);
					}
					else
					{
						lstLeaderboard = new List<KwLeaderboardData>();
					}
					if (OnSucess != null) OnSucess(lstLeaderboard);	
				}, 
				OnError, OnException));
	}
	
	// Get gift data
	public void GetListGiftData(Action<int, List<KwGiftData>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "gift";		
		
		StartCoroutine(request.SendRequest(
				response => {
					int nGiftCount;
					// The handler returns the gift list and also writes the total count into
					// nGiftCount. Both values are passed to OnSucess.
					List<KwGiftData> lstGift = KwGiftDataHandler.GetGiftData(response.Content, out nGiftCount);
					if (OnSucess != null) OnSucess(nGiftCount, lstGift);
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to send a gift to other players
	/// </summary>
	/// <param name="toUserId">To user identifier</param>
	/// <param name="type">Type</param>
	/// <param name="itemId">Item identifier</param>
	/// <param name="quantity">Quantity</param>
	/// <param name="giftId">Gift identifier</param>
	public void SendGift(int toUserId, string type, int itemId, int quantity, int giftId, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Post;
        request.Clear();
        request.Category = "gift";		
		
		request.Query["to"] = toUserId.ToString();
		request.Query["type"] = type;
		request.Query["item_id"] = itemId.ToString();
		request.Query["quantity"] = quantity.ToString();
		// in_return_for is added only for a positive gift id. For example, giftId 0 sends a plain
		// gift, and giftId 7 marks it as a return for gift 7.
		if(giftId > 0) request.Query["in_return_for"] = giftId.ToString();
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Used to receive gift.
	/// </summary>
	/// <param name="giftIds">List Gift identifier</param>
	public void ReceiveGift(string giftIds, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Put;
        request.Clear();
        request.Category = "gift";		
		
		// The ids are sent as one string exactly as the caller built it, for example a list the
		// caller has already joined.
		request.Query["gift_ids"] = giftIds;
		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Get Total Gift In Box of user.
	/// </summary>
	public void GetTotalGift(Action<int> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "gift";		
		request.Action = "num";
		
		StartCoroutine(request.SendRequest(
				response => {
					// The whole response content is converted to an int. Content that cannot be
					// converted throws inside the callback.
					int giftCount = System.Convert.ToInt32(response.Content);
					if (OnSucess != null) OnSucess(giftCount);
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Post a promotion serial code.
	/// </summary>
	public void PostSerialCode(string code, Action OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Post;
        request.Clear();
        request.Category = "promotion";		
		request.Action = "serial";
		request.Parameters.Add(code);

		
		StartCoroutine(request.SendRequest(
				response => {
					if (OnSucess != null) OnSucess();
				}, 
				OnError, OnException));
	}
	
	/// <summary>
	/// Get PhotoBoothData.
	/// </summary>
	public void GetPhotoBoothData(Action<List<KwMyPhotoBoothData>> OnSucess, Action<KwServerResponse> OnError, Action<System.Exception> OnException)
	{
       request.Method = HTTPMethods.Get;
        request.Clear();
        request.Category = "photobooth";		
		request.Action = "usable";

		
		StartCoroutine(request.SendRequest(
				response => {
                        string json = JsonWriter.Serialize(response.Content);
                        List<KwMyPhotoBoothData> lstPhotoBooth = null;
						// This test accepts any serialized output, including "[]" or "null". The
						// photo booth handler is called for every response, and the empty-list
						// branch would only run on an empty string.
						if(json.Length > 0)
						{
							lstPhotoBooth = KwPhotoBoothHandler.GetListPhotoBooth(response.Content);
						}
						else
						{
							lstPhotoBooth = new List<KwMyPhotoBoothData>();
						}
                        if (OnSucess != null) OnSucess(lstPhotoBooth);
				}, 
				OnError, OnException));
	}

	// OnDestroy
	private void OnDestroy()
	{
		// Clearing Instance makes later code see null rather than a destroyed component.
		Instance = null;
	}
}
