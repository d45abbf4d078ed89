/*
 * Queues player actions as dictionaries, stores them in PlayerPrefs as JSON and posts them in
 * batches to the server's scenario/action endpoint through one shared request. Each Add*Action
 * method builds a typed entry and passes it to AddAction, which stamps a timestamp and posts at
 * once for terminating types, step mode or a tenth queued entry. While a send is in flight,
 * isSending routes new actions and callback entries into temp queues, and MoveTempQueues merges
 * them back afterwards. Callback entries name a registered handler by string and run once the
 * server accepts the batch. Initialize replays both stored queues from an earlier session.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using BestHTTP;
using UnityEngine;

using pellaNo.Objects;
using pellaNo.GameSystems;
using pellaNo.Manager;


public class KwActionService : ServiceBase {
	
	
	/// <summary>
	/// One request object is reused for every post, and each send clears and refills it.
	/// </summary>
	private static KwServerRequest request;
	private static KwActionService sharedInstance;
	
	
	/// <summary>
	/// Entries are Dictionary&lt;object,object&gt;. PostAction and RemoveLastActionFromQueue cast
	/// them to that type.
	/// </summary>
	private List<object> actionQueue;
	/// <summary>
	/// Holds actions added while isSending is true. It is not written to PlayerPrefs until
	/// MoveTempQueues merges it into actionQueue.
	/// </summary>
	private List<object> tempActionQueue;
	/// <summary>
	/// Type codes that make AddAction post the queue immediately.
	/// </summary>
	private List<string> terminateActionList;
	
	/// <summary>
	/// Entries are Dictionary&lt;string,object&gt; with type, func_name and param keys. RunCallback
	/// runs them after a successful post.
	/// </summary>
	private List<object> actionCallbackQueue;
	private List<object> tempActionCallbackQueue;
	
	/// <summary>
	/// Maps func_name strings to handlers. The names are saved inside stored callback entries, so a
	/// renamed key leaves restored entries unmatched, and RunCallback logs and skips them.
	/// </summary>
	private Dictionary<string, KwActionCallback> registerActionCallback;
	
	/// <summary>
	/// Set when a request starts and reset by the response handlers.
	/// </summary>
	private bool isSending = false;
	
	
	public KwActionService() : base() {
		
		this.actionQueue = new List<object>();
		this.tempActionQueue = new List<object>();
		
		List<string> _terminateActionList = new List<string>();
		_terminateActionList.Add("qf");
		_terminateActionList.Add("ps");
		_terminateActionList.Add("pf");
		_terminateActionList.Add("if");
		this.terminateActionList = _terminateActionList;
		
		this.actionCallbackQueue = new List<object>();
		this.tempActionCallbackQueue = new List<object>();
		
		this.registerActionCallback = new Dictionary<string, KwActionCallback>();
		this.InitRegisterActionCallback();
	}
	
	/// <summary>
	/// This method should be called after all region services are initialized.
	/// </summary>
	public static new void Initialize() {
		// The request is replaced on every call, but the instance is created only once.
		KwActionService.request = new KwServerRequest();
		if(KwActionService.sharedInstance == null) KwActionService.sharedInstance = new KwActionService();
		
		string currentSaveQueue = PlayerPrefs.GetString("actionQueue", string.Empty);
		string currentSaveCallbackQueue = PlayerPrefs.GetString("actionCallbackQueue", string.Empty);
		// Callback entries are restored first so that the replay below can run them on success.
		if(!string.IsNullOrEmpty(currentSaveCallbackQueue)) {
			var parsedCallbackQueue = Json.Deserialize(currentSaveCallbackQueue);
			if(parsedCallbackQueue != null) {
				List<object> jsonList = parsedCallbackQueue as List<object>;
				KwActionService.sharedInstance.GetActionCallbackQueue().AddRange(jsonList);
			}
		}
		if(!string.IsNullOrEmpty(currentSaveQueue)) {
			// The saved actions are also kept in the main queue so they stay stored until the server
			// accepts them.
			List<object> restoredList = Json.Deserialize(currentSaveQueue) as List<object>;
			if(restoredList != null) {
				foreach(object restoredItem in restoredList) {
					Dictionary<string, object> restoredAction = restoredItem as Dictionary<string, object>;
					if(restoredAction == null) continue;
					// MiniJSON produces string-keyed dictionaries. Copying them into
					// Dictionary<object,object> matches the type that PostAction's loop casts each
					// entry to.
					Dictionary<object, object> action = new Dictionary<object, object>();
					foreach(KeyValuePair<string, object> pair in restoredAction) action.Add(pair.Key, pair.Value);
					KwActionService.sharedInstance.actionQueue.Add(action);
				}
			}
			KwActionService.request.Clear();
			KwActionService.request.Method = HTTPMethods.Post;
			KwActionService.request.Category = "scenario";
			KwActionService.request.Action = "action";
			// The stored string is already the serialized action array and is sent as it is.
			KwActionService.request.Query.Add("chunk", currentSaveQueue);
			// While this flag is set, actions and callbacks added during the replay go to the temp
			// queues.
			KwActionService.sharedInstance.isSending = true;
			KwGameManager.BeginCoroutine(KwActionService.request.SendRequest(
				(KwServerResponse response) => {
					Dictionary<string, System.Object> dicParam = (Dictionary<string, System.Object>)response.Content;
					// Unlike PostAction, the replay always copies status into PlayerInfo,
					// including location.
					KwGameManager.GetInstance().PlayerInfo.Coin = System.Convert.ToInt32(dicParam["cash"]);
					KwGameManager.GetInstance().PlayerInfo.Vitality = System.Convert.ToInt32(dicParam["energy"]);
					KwGameManager.GetInstance().PlayerInfo.XP = System.Convert.ToInt32(dicParam["xp"]);
                    KwGameManager.GetInstance().PlayerInfo.Location = System.Convert.ToInt32(dicParam["location"]);
					if(KwActionService.sharedInstance.GetActionCallbackQueue() != null) {
						KwActionService.sharedInstance.RunCallback(KwActionService.sharedInstance.GetActionCallbackQueue());
						KwActionService.sharedInstance.ClearActionCallbackQueue();
					}
					KwActionService.sharedInstance.actionQueue.Clear();
					PlayerPrefs.SetString("actionQueue", string.Empty);
					PlayerPrefs.SetString("actionCallbackQueue", string.Empty);
					PlayerPrefs.Save();
					KwActionService.sharedInstance.isSending = false;
					KwActionService.sharedInstance.MoveTempQueues();
				}, (KwServerResponse response) => {
					KwActionService.sharedInstance.isSending = false;
					KwActionService.sharedInstance.MoveTempQueues();
				}, (System.Exception exception) => {
					KwActionService.sharedInstance.isSending = false;
					KwActionService.sharedInstance.MoveTempQueues();
				}
			));
		}
	}
	
	public static KwActionService GetInstance() {
		return KwActionService.sharedInstance;
	}
	
	
	
	
	public List<object> GetActionCallbackQueue() {
		return this.actionCallbackQueue;
	}
	
	public void ClearActionCallbackQueue() {
		this.actionCallbackQueue.Clear();
	}
	
	private void MoveTempQueues() {
		if(this.tempActionQueue.Count > 0) {
			this.actionQueue.AddRange(this.tempActionQueue.ToArray());
			this.tempActionQueue.Clear();
			PlayerPrefs.SetString("actionQueue", Json.Serialize(this.actionQueue.ToArray()));
			PlayerPrefs.Save();
		}
		if(this.tempActionCallbackQueue.Count > 0) {
			this.actionCallbackQueue.AddRange(this.tempActionCallbackQueue.ToArray());
			this.tempActionCallbackQueue.Clear();
			PlayerPrefs.SetString("actionCallbackQueue", Json.Serialize(this.actionCallbackQueue.ToArray()));
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Sends the queued batch. A call made during an in-flight send is dropped, and an empty queue
	/// sends nothing. Cash, energy and xp are copied to PlayerInfo only when syncStatus is set or
	/// the batch holds a move ("mv") entry.
	/// </summary>
	public void PostAction(bool syncStatus = false) {
		
		if(this.isSending) {
			return;
		}
		
		bool hasMoveAction = false;
		// The move check runs before sending because the queue is cleared once the send succeeds.
		foreach(Dictionary<object,object> action in this.actionQueue) {
			if(action["type"] == "mv") {
				hasMoveAction = true;
			}
		}
		
		this.PostScenarioAction((KwServerResponse response) => {
			Dictionary<string, System.Object> dicStatus = (Dictionary<string, System.Object>)response.Content;
			if(syncStatus == true || hasMoveAction == true) {
				KwGameManager.GetInstance().PlayerInfo.Coin = System.Convert.ToInt32(dicStatus["cash"]);
				KwGameManager.GetInstance().PlayerInfo.Vitality = System.Convert.ToInt32(dicStatus["energy"]);
				KwGameManager.GetInstance().PlayerInfo.XP = System.Convert.ToInt32(dicStatus["xp"]);
			}
			this.ParseFeatureProjectEndData(dicStatus);
			this.isSending = false;
		}, (KwServerResponse response) => {
			// A server error response restarts the game. An exception only resets the flag and
			// keeps the queue for the next post.
			KwSystemManager.Instance.RestartGame();
			this.isSending = false;
		}, (Exception exception) => {
			this.isSending = false;
		});
	}

    // プロジェクト終了時のステータス変化情報を格納.
    private void ParseFeatureProjectEndData(Dictionary<string, System.Object> status)
    {
        // ステータスが取得できない場合は処理を終了する.
        if (status == null)
        {
            return;
        }

        string localSaveData = PlayerPrefs.GetString(
            "wait_event_pf_return", string.Empty
        );

        // フラグが存在しない場合は処理を抜ける.
        if (localSaveData == string.Empty)
        {
            return;
        }
        
        // A reply without feature_project_result leaves the HUD untouched. The
        // wait_event_pf_return flag is only read here, never cleared.
        if (!status.ContainsKey("feature_project_result"))
        {
            return;
        }

        // The as-cast yields null when the value is not a string-keyed dictionary, and that null
        // is still passed to the HUD.
        Dictionary<string, object> eventClearReward =
            status["feature_project_result"] as Dictionary<string, object>;

        HudController.GetInstance().SetEventClearPopupData(eventClearReward);
    }

	/// <summary>
	/// Queues an EP notification for the currently opened event. For example, ep 30 gives the
	/// content "&lt;EP name&gt; + 30". When no event is open, nothing is queued.
	/// </summary>
	private void AddEPNotification(int ep){
		KwFeatureData currentEvent = GameEventManager.Instance.GetOpenedEventFeatureData(true);
		if(currentEvent != null){
			SystemNotificationData notificationData = new SystemNotificationData();
			notificationData.TypeNotification = SystemNotificationType.EP;
			notificationData.Title = currentEvent.Title;
			notificationData.Content = GameEventManager.Instance.GetEPName(currentEvent.Type)+" + "+ep.ToString();
			SystemNotificationController.Instance.queueNotification.Enqueue(notificationData);
		}
		
	}

	
	/// <summary>
	/// Serializes the whole main queue as the chunk parameter. When the queue is empty it returns
	/// before setting isSending, so none of the caller's handlers run.
	/// </summary>
	private void PostScenarioAction(Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException) {
		if(this.actionQueue.Count == 0)
			return;
		
		KwActionService.request.Clear();
		KwActionService.request.Method = HTTPMethods.Post;
		KwActionService.request.Category = "scenario";
		KwActionService.request.Action = "action";
		KwActionService.request.Query.Add("chunk", Json.Serialize(this.actionQueue.ToArray()));
		
		this.isSending = true;
		KwGameManager.BeginCoroutine(KwActionService.request.SendRequest(
			(KwServerResponse response) => {
				// On success the caller's handler runs first, then the queued callbacks. Both
				// queues and their stored copies are cleared next, and finally the temp entries
				// are merged back.
				onSuccess(response);
				this.RunCallback(this.actionCallbackQueue);
				this.actionQueue.Clear();
				this.actionCallbackQueue.Clear();
				PlayerPrefs.SetString("actionQueue", string.Empty);
				PlayerPrefs.SetString("actionCallbackQueue", string.Empty);
				PlayerPrefs.Save();
				this.MoveTempQueues();
			}, onError, onException
		));
	}
	
	/// <summary>
	/// Entries without func_name, or with an unregistered name, are skipped. The handler receives
	/// null when the entry has no param.
	/// </summary>
	private void RunCallback(List<object> callbackQueue) {
		if(callbackQueue == null) return;
		if(callbackQueue.Count == 0) return;
		
		foreach(object entry in callbackQueue) {
			Dictionary<string, object> dicActionParam = (Dictionary<string, object>)entry;
			if(dicActionParam == null) continue;
			if(!dicActionParam.ContainsKey("func_name")) continue;
			string func_name = System.Convert.ToString(dicActionParam["func_name"]);
			if(!this.registerActionCallback.ContainsKey(func_name)) {
				gtLogger.LogWarning("ActionRunCallback funcName not exist:" + func_name);
				continue;
			}
			KwActionCallback actionCallback = this.registerActionCallback[func_name];
			if(actionCallback == null) continue;
			object param = null;
			if(dicActionParam.ContainsKey("param")) {
				param = dicActionParam["param"];
			}
			gtLogger.Log("ActionRunCallback:" + func_name);
			actionCallback(param);
		}
	}
	
	private void AddAction(Dictionary<object, object> data) {
		// Every entry carries the time it was queued. A dictionary that already has a "ts" key
		// makes Add throw.
		data.Add("ts", gtHelpers.SecondsSince1970());
		
		if(this.isSending) {
			this.tempActionQueue.Add(data);
		} else {
			this.actionQueue.Add(data);
		}
		// Only actionQueue is stored here, so an entry held in tempActionQueue is not saved yet.
		PlayerPrefs.SetString("actionQueue", Json.Serialize(this.actionQueue.ToArray()));
		PlayerPrefs.Save();
		if(this.isSending == false) {
			// For example, with 9 entries queued, adding a 10th makes Count 10 and triggers a
			// post. The types qf, ps, pf and if post immediately at any count.
			if(KwGameManager.Instance.sendActionByStep
			|| this.terminateActionList.Contains(data["type"].ToString())
			|| this.actionQueue.Count >= 10) {
				this.PostAction();
			}
		}
	}
	
	/// <summary>
	/// Removes every entry whose type equals the argument from both main queues, not just the last
	/// one. It scans backwards so that RemoveAt does not shift indices still to be visited. Temp
	/// queues are not touched. Callback entries match by the action type they were registered
	/// under, such as "co" or "pf".
	/// </summary>
	public void RemoveLastActionFromQueue(string type) {
		for (int i = this.actionQueue.Count - 1; i >= 0; i--) {
			Dictionary<object,object> data = (Dictionary<object,object>)this.actionQueue[i];
			foreach(var key in data.Keys) {
				if(System.Convert.ToString(key) == "type" && System.Convert.ToString(data[key]) == type) {
					this.actionQueue.RemoveAt(i);
					break;
				}
			}
		}
		string json = Json.Serialize(this.actionQueue.ToArray());
		PlayerPrefs.SetString("actionQueue", json);
		
		for (int i = this.actionCallbackQueue.Count - 1; i >= 0; i--) {
			Dictionary<string,object> data = (Dictionary<string,object>)this.actionCallbackQueue[i];
			foreach(var key in data.Keys) {
				if(System.Convert.ToString(key) == "type" && System.Convert.ToString(data[key]) == type) {
					this.actionCallbackQueue.RemoveAt(i);
					break;
				}
			}
		}
		json = Json.Serialize(this.actionCallbackQueue.ToArray());
		PlayerPrefs.SetString("actionCallbackQueue", json);
		
		PlayerPrefs.Save();
	}
	
	public void AddChatStartAction(string id) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "cs");
		// Double quotes are stripped from the id before it is queued.
		data.Add("related_id", id.Replace("\"", string.Empty));
		this.AddAction(data);
	}
	
	public void AddChatOptionAction(string id, int[] path, int idx) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "co");
		data.Add("related_id", id.Replace("\"", string.Empty));
		data.Add("path", path);
		data.Add("idx", idx);
		this.AddAction(data);
	}
	
	public void AddOpenAction(string id) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "op");
		data.Add("related_id", id);
		this.AddAction(data);
	}
	
	public void AddTaskProcessAction(pellaNo.GameSystems.Task task, Dictionary<object,object> perClickRewardData, string questID, string projectID) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "tp");
		data.Add("related_id", task.Definition.TaskId.Replace("\"", string.Empty));
		if(string.IsNullOrEmpty(questID) == false) {
			data.Add("quest_id", questID.Replace("\"", string.Empty));
		}
		if(string.IsNullOrEmpty(projectID) == false) {
			data.Add("project_id", projectID.Replace("\"", string.Empty));
		}
		// First-time costs apply when this is the task's first click and the definition lists any.
		// Otherwise per-click costs apply.
		if(task.SaveData.totalClicks == 1 && task.Definition.FirstTimeCosts.Count > 0) {
			this.AddCostData(ref data, task.Definition.FirstTimeCosts);
		} else {
			this.AddCostData(ref data, task.Definition.PerClickCosts);
		}
		this.AddRewardData(ref data, perClickRewardData, task); 
		this.AddAction(data);
	}
	
	public void AddHuntAndPeckAction(string id,List<Dictionary<object,object>> reward) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "hp");
		// Records the scene that was loaded when the action was queued.
		data.Add("scene_name", Application.loadedLevelName);
		data.Add("related_id", id);
		data.Add("rewards", reward);
		this.AddAction(data);
	}
	
	public void AddMoveAction(string location, pellaNo.GameSystems.Cost[] costs = null) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "mv");
		data.Add("related_id", location.Replace("\"", string.Empty));
		// When costs is null or empty, no costs key is added.
		this.AddCostData(ref data, costs);
		this.AddAction(data);
	}
	
	public void AddProjectStartAction(string projectID, string sceneName, string questID = "", int npcID = 0) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "ps");
		data.Add("related_id", projectID);
		if(!string.IsNullOrEmpty(questID)) {
			data.Add("quest_id", questID);
		}
		// The partner key is added only for a nonzero npcID.
		if(npcID != 0) data.Add("partner", npcID);
		data.Add("scene_name", sceneName);
		this.AddAction(data);
	}

	public void AddInviteFriendAction(string projectID, string sceneName, int partnerID, bool isNPC, string questID = "")
	{
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "if");
		data.Add("related_id", projectID);
		if(!string.IsNullOrEmpty(questID)) {
			data.Add("quest_id", questID);
		}
		data.Add("partner", partnerID);
		// Use "n" for an NPC partner and "u" otherwise.
		data.Add("partner_type", isNPC ? "n" : "u");
		data.Add("scene_name", sceneName);
		this.AddAction(data);
	}
	
	public void AddProjectFinishAction(pellaNo.Manager.gtProjectManager.ProjectInstance projectInstance, List<Dictionary<object, object>> rewardObject) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "pf");
		data.Add("related_id", projectInstance.ProjectDefinition.Name.Replace("\"", string.Empty));
		// The quest id is looked up from the project and added only when it is non-empty.
		string questID = QuestDataManager.Instance.GetQuestIDByProject(projectInstance);
		if(string.IsNullOrEmpty(questID) == false) data.Add("quest_id", questID);
		if(rewardObject != null) {
			data.Add("rewards", rewardObject);
		}
		this.AddAction(data);
	}
	
	public void AddQuestFinishAction(string id, string status, List<Dictionary<object, object>> rewards) {
		Dictionary<object, object> data = new Dictionary<object, object>();
		data.Add("type", "qf");
		data.Add("related_id", id.Replace("\"", string.Empty));
		data.Add("status", status);
		data.Add("rewards", rewards);
		this.AddAction(data);
	}
	
	/// <summary>
	/// Zero amounts are skipped, but the costs key is still added, possibly as an empty list,
	/// whenever the input is non-empty. For example, [{A,5},{B,0}] gives costs = [{name: A, amount:
	/// 5}].
	/// </summary>
	private void AddCostData(ref Dictionary<object, object> data, List<TaskCurrency> currency) {
		if(currency != null && currency.Count > 0) {
			List<Dictionary<object, object>> costObject = new List<Dictionary<object, object>>();
			foreach(TaskCurrency cost in currency) {
				Dictionary<object, object> unitObject = new Dictionary<object, object>();
				unitObject.Add("name", cost.Name.Replace("\"", string.Empty));
				unitObject.Add("amount", cost.Amount);
				if(cost.Amount == 0) continue;
				costObject.Add(unitObject);
			}
			data.Add("costs", costObject);
		}
	}
	
	/// <summary>
	/// Same as the overload above, but reads a Cost array.
	/// </summary>
	private void AddCostData(ref Dictionary<object, object> data, pellaNo.GameSystems.Cost[] costs) {
		if(costs != null && costs.Length > 0) {
			List<Dictionary<object, object>> costObject = new List<Dictionary<object, object>>();
			foreach(pellaNo.GameSystems.Cost cost in costs) {
				Dictionary<object, object> unitObject = new Dictionary<object, object>();
				unitObject.Add("name", cost.costType.Replace("\"", string.Empty));
				unitObject.Add("amount", cost.amount);
				if(cost.amount == 0) continue;
				costObject.Add(unitObject);
			}
			data.Add("costs", costObject);
		}
	}
	
	/// <summary>
	/// Definition rewards are included only on the click that reaches TotalClicks, for example the
	/// 3rd of 3. The per-click reward is appended whenever one is given. The rewards key is always
	/// added, even when the list is empty.
	/// </summary>
	private void AddRewardData(ref Dictionary<object, object> data, Dictionary<object, object> perClickRewardData, pellaNo.GameSystems.Task task) {
		List<Dictionary<object,object>> rewardObject = new List<Dictionary<object,object>>();
		if(task.SaveData.totalClicks == task.Definition.TotalClicks) {
			foreach(TaskCurrency currency in task.Definition.Rewards) {
				Dictionary<object, object> unitObject = new Dictionary<object, object>();
				unitObject.Add("name", currency.Name);
				unitObject.Add("amount", currency.Amount);
				if(currency.Amount == 0) continue;
				rewardObject.Add(unitObject);
			}
		}
		if(perClickRewardData != null) {
			rewardObject.Add(perClickRewardData);
		}
		data.Add("rewards", rewardObject);
	}
	
	
	
	/// <summary>
	/// These names must match the func_name strings used in AddCallbackQueue and in stored entries.
	/// </summary>
	private void InitRegisterActionCallback() {
		this.registerActionCallback.Clear();
		this.registerActionCallback.Add("ChatWorkEventAfterWork", new KwActionCallback(this.ChatWorkEventAfterWork));
		this.registerActionCallback.Add("ProjectEndCheck", new KwActionCallback(this.ProjectEndCheck));
	}
	private void ChatWorkEventAfterWork(object param) {
		KwQuestEventHandler.QuestEventActionCallback(param);
	}
	public void AddChatEventToCallbackQueue(object param) {
		// Registered under type "co", so RemoveLastActionFromQueue("co") also drops this entry.
		this.AddCallbackQueue("co", "ChatWorkEventAfterWork", param);
	}
	private void ProjectEndCheck(object param) {
		Dictionary<string, System.Object> dicParam = param as Dictionary<string, System.Object>;
		if(!dicParam.ContainsKey("project_name")) return;
		string projectName = System.Convert.ToString(dicParam["project_name"]);
		// Updates the improve event only when its name contains both "event_" and "improve" and
		// the improve event is open.
		if(projectName.Contains("event_") && GameEventManager.ImproveInstance.GetImproveOpened() && projectName.Contains("improve")) {
			GameEventManager.ImproveInstance.UpdateStatus();
		}
	}
	public void AddProjectEndCheckToCallbackQueue(object param) {
		this.AddCallbackQueue("pf", "ProjectEndCheck", param);
	}
	
	/// <summary>
	/// Returns the param of the first callback entry with the given type. It returns null when no
	/// entry matches or the match has no param.
	/// </summary>
	public object GetCallbackParam(string type) {
		if(this.actionCallbackQueue.Count == 0) return null;
		foreach(object entry in this.actionCallbackQueue) {
			Dictionary<string, object> dicActionParam = (Dictionary<string, object>)entry;
			if(dicActionParam.ContainsKey("type")) {
				string entryType = System.Convert.ToString(dicActionParam["type"]);
				if(entryType == type) {
					if(dicActionParam.ContainsKey("param")) {
						return dicActionParam["param"];
					}
				}
			}
		}
		return null;
	}
	
	public void AddCallbackQueue(string actionType, string funcName, object param) {
		Dictionary<string, object> dicActionData = new Dictionary<string, object>();
		dicActionData.Add("type", actionType);
		dicActionData.Add("func_name", funcName);
		dicActionData.Add("param", param);
		// Entries added during a send go to the temp queue, but only the main callback queue is
		// stored below.
		if(this.isSending) {
			this.tempActionCallbackQueue.Add(dicActionData);
		} else {
			this.actionCallbackQueue.Add(dicActionData);
		}
		PlayerPrefs.SetString("actionCallbackQueue", Json.Serialize(this.actionCallbackQueue.ToArray()));
		PlayerPrefs.Save();
	}
}
