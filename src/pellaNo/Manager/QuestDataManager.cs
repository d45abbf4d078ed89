/*
 * Definitions pass validation into m_quests, and active quests are saved ActiveQuest records keyed
 * by the hash of the quest id. Progress arrives through GoalProgressCheck with hashed type and
 * value arguments. Each matching incomplete goal counts up, and when it reaches its requirement,
 * its outcome runs and the goal and quest callbacks fire. CollectQuest runs the success outcome
 * once every goal is complete, and CheckQuestExpiries runs the fail outcome when the remaining
 * time reaches zero. Initialize relinks saved quests to definitions by hashed id and goal
 * position, so definitions must be added before it runs.
 */
using System;
using System.Collections.Generic;

using pellaNo.Serialization;
using pellaNo.Objects;

namespace pellaNo.Manager
{
	/// <summary>
	/// Holds the quest definitions and the player's active quests, and sends every state change to
	/// the registered callbacks. Active quests live inside the save data, so they only exist after
	/// Initialize has run.
	/// </summary>
	public class QuestDataManager : gtSingleton<QuestDataManager>
	{
		public readonly static string kQuestDataId = "QDSD";
		public readonly static string kQuestDataName = "quest_data";
		public readonly static int kQuestDataVersion = 1;
		/// <summary>
		/// Layout is a count followed by that many ActiveQuest objects. SerializeIn appends, and
		/// loaded quests have no linkedQuest until Initialize sets it.
		/// </summary>
		public class SSaveData : IGtSerializable
		{
			public List<ActiveQuest> activeQuests;
			
			public SSaveData()
			{
				activeQuests = new List<ActiveQuest>();
			}
			
			public BlErrorCode SerializeOut(gtBuffer buffer)
			{
				buffer.AppendValue(activeQuests.Count);
				for (int i = 0; i < activeQuests.Count; ++i)
				{
					buffer.AppendObject(activeQuests[i]);
				}
				
				return BlErrorCode.kSuccess;
			}
			
			public BlErrorCode SerializeIn(gtBuffer buffer)
			{
				int numQuests = buffer.ReadInt32();
				for (int i = 0; i < numQuests; ++i)
				{
					ActiveQuest quest = buffer.ReadObject<ActiveQuest>();
					activeQuests.Add(quest);
				}
				
				return BlErrorCode.kSuccess;
			}
		}
		
		public delegate void QuestStartCallback(ActiveQuest newQuest);
		public delegate void VariableAdjustCallback(QuestVarChangeData varAdjust);
		public delegate void RewardCallback(QuestRewardData reward);
		public delegate void QuestEventCallback(QuestEventData qEvent);
		public delegate void GoalCompleteCallback(ActiveGoal completeGoal);
		public delegate void GoalResetCallback(ActiveGoal resetGoal);
		public delegate void QuestCompleteCallback(ActiveQuest completeQuest);
		public delegate void QuestCollectedCallback(ActiveQuest collectedQuest);
		public delegate void QuestFailedCallback(ActiveQuest failedQuest);
		public delegate void SaveTriggerCallback();
		
		private List<QuestStartCallback> m_questStartCallbacks = new List<QuestStartCallback>();
		private List<VariableAdjustCallback> m_varAdjustCallbacks = new List<VariableAdjustCallback>();
		private List<RewardCallback> m_rewardCallbacks = new List<RewardCallback>();
		private List<QuestEventCallback> m_eventCallbacks = new List<QuestEventCallback>();
		private List<GoalCompleteCallback> m_goalCompleteCallbacks = new List<GoalCompleteCallback>();
		private List<GoalResetCallback> m_goalResetCallbacks = new List<GoalResetCallback>();
		private List<QuestCompleteCallback> m_questCompleteCallbacks = new List<QuestCompleteCallback>();
		private List<QuestCollectedCallback> m_questCollectedCallbacks = new List<QuestCollectedCallback>();
		private List<QuestFailedCallback> m_questFailedCallbacks = new List<QuestFailedCallback>();
		private List<SaveTriggerCallback> m_saveTriggerCallbacks = new List<SaveTriggerCallback>();
		
		/// <summary>
		/// Queued after-events keyed by chat name; CallAfterDoTriggerCallback runs one name's list
		/// and then removes it.
		/// </summary>
		private Dictionary<string, List<QuestEventData>> m_eventAfterParameters = new Dictionary<string, List<QuestEventData>>();


		public void AddQuestStartCallback(QuestStartCallback callback) { m_questStartCallbacks.Add(callback); }
		public void AddVariableAdjustCallback(VariableAdjustCallback callback) { m_varAdjustCallbacks.Add(callback); }
		public void AddRewardCallback(RewardCallback callback) { m_rewardCallbacks.Add(callback); }
		public void AddEventCallback(QuestEventCallback callback) { m_eventCallbacks.Add(callback); }

		/// <summary>
		/// Registers no callback here. It packs the chat name and the event parameters, serialized
		/// as a JSON array, into a dictionary and queues it with KwActionService.
		/// </summary>
		public void AddEventAfterCallback(string chatNodeName, QuestEventData data)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("chat_node_name", chatNodeName);
			param.Add("event_param", MiniJSON.Json.Serialize(data.eventParams.ToArray()));
			
			KwActionService.GetInstance().AddChatEventToCallbackQueue(param);
		}

		public void AddGoalCompleteCallback(GoalCompleteCallback callback) { m_goalCompleteCallbacks.Add(callback); }
		public void AddGoalResetCallback(GoalResetCallback callback) { m_goalResetCallbacks.Add(callback); }
		public void AddQuestCompleteCallback(QuestCompleteCallback callback) { m_questCompleteCallbacks.Add(callback); }
		public void AddQuestCollectedCallback(QuestCollectedCallback callback) { m_questCollectedCallbacks.Add(callback); }
		public void AddQuestFailedCallback(QuestFailedCallback callback) { m_questFailedCallbacks.Add(callback); }
		public void AddSaveTriggerCallback(SaveTriggerCallback callback) { m_saveTriggerCallbacks.Add(callback); }
		
		private SSaveData m_saveData;
		/// <summary>
		/// Null until save data exists; the setter needs m_saveData to be set.
		/// </summary>
		private List<ActiveQuest> m_activeQuests { 	
			get
			{
				if (m_saveData == null) { return null; }
				return m_saveData.activeQuests;
			}
			set
			{
				m_saveData.activeQuests = value;
			}
		}
		private List<QuestData> m_quests = new List<QuestData>();
		
		
		/// <summary>
		/// Validation stops at the first failing check and skips the quest with a warning. It
		/// checks for: an empty name; a name whose hash is already listed; no goals; an empty event
		/// type in the success outcome; empty ids, variable names or event types in the fail
		/// outcome. Per goal, it checks for an empty type name or goalHashValue1, a min above max,
		/// and empty fields in the goal's completion outcome.
		/// </summary>
		public void AddQuestDataToList(QuestData quest)
		{
			// 面倒だけどこのクエストの条件チェック
			if (quest.questName.Length == 0)
			{
				gtLogger.LogWarning("managers", "Warning: Quest has a blank name. Skipping adding it to the quest list.");
				return;
			}
			for (int i = 0; i < m_quests.Count; ++i)
			{
				// Duplicates are found by the hash of questName, while lookups elsewhere hash id.
				if (gtHelpers.Hash(quest.questName) == gtHelpers.Hash(m_quests[i].questName))
				{
					gtLogger.LogWarning("managers", string.Format("Warning: Quest {0} already exists in quest list. Skipping adding it to the quest list.", quest.questName));
					return;
				}
			}
			
			if (quest.questGoals.Count == 0)
			{
				gtLogger.LogWarning("managers", string.Format("Warning: Quest {0} contains no goals. Skipping adding it to the quest list.", quest.questName));
				return;
			}
			
			// SuccessOutcome
			for (int i = 0; i < quest.successOutcome.outcomeEvents.Count; ++i)
			{
				if (quest.successOutcome.outcomeEvents[i].eventType.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: One of quest {0}'s success outcome events does not have an event type. Skipping adding it to the quest list.", quest.questName));
					return;
				}
			}
			
			// FailOutcome
			for (int i = 0; i < quest.failOutcome.outcomeRewards.Count; ++i)
			{
				if (quest.failOutcome.outcomeRewards[i].rewardId.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: One of quest {0}'s fail outcome rewards does not have an id. Skipping adding it to the quest list.", quest.questName));
					return;
				}
			}
			for (int i = 0; i < quest.failOutcome.outcomeVarChanges.Count; ++i)
			{
				if (quest.failOutcome.outcomeVarChanges[i].variableName.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: One of quest {0}'s fail outcome var changes does not have a varable name. Skipping adding it to the quest list.", quest.questName));
					return;
				}
			}
			for (int i = 0; i < quest.failOutcome.outcomeEvents.Count; ++i)
			{
				if (quest.failOutcome.outcomeEvents[i].eventType.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: One of quest {0}'s fail outcome events does not have an event type. Skipping adding it to the quest list.", quest.questName));
					return;
				}
			}
			
			for (int i = 0; i < quest.questGoals.Count; ++i)
			{
				if (quest.questGoals[i].goalTypeName.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: Quest {0}, goal {1} does not have a typename specified. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
					return;
				}
				if (quest.questGoals[i].goalHashValue1.Length == 0)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: Quest {0}, goal {1} does not have a goalHashValue1 specified. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
					return;
				}
				if (quest.questGoals[i].goalValueRangeMin > quest.questGoals[i].goalValueRangeMax)
				{
					gtLogger.LogWarning("managers", string.Format("Warning: Quest {0}, goal {1} has its range min value greater than its range max value. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
					return;
				}
				for (int j = 0; j < quest.questGoals[i].goalCompletionOutcome.outcomeRewards.Count; ++j)
				{
					if (quest.questGoals[i].goalCompletionOutcome.outcomeRewards[j].rewardId.Length == 0)
					{
						gtLogger.LogWarning("managers", string.Format("Warning: One of the rewards for the outcome of quest {0}, goal {1} does not have an id. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
						return;
					}
				}
				for (int j = 0; j < quest.questGoals[i].goalCompletionOutcome.outcomeVarChanges.Count; ++j)
				{
					if (quest.questGoals[i].goalCompletionOutcome.outcomeVarChanges[j].variableName.Length == 0)
					{
						gtLogger.LogWarning("managers", string.Format("Warning: One of the varchanges for the outcome of quest {0}, goal {1} does not have a variable name. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
						return;
					}
				}
				for (int j = 0; j < quest.questGoals[i].goalCompletionOutcome.outcomeEvents.Count; ++j)
				{
					if (quest.questGoals[i].goalCompletionOutcome.outcomeEvents[j].eventType.Length == 0)
					{
						gtLogger.LogWarning("managers", string.Format("Warning: One of the events for the outcome of quest {0}, goal {1} does not have an eventType. Skipping adding it to the quest list.", quest.questName, quest.questGoals[i].goalName));
						return;
					}
				}
			}
			
			m_quests.Add(quest);
		}
		
		public List<ActiveQuest> GetActiveQuests()
		{
			return m_activeQuests;
		}
		
		public List<QuestData> GetQuests()
		{
			return m_quests;
		}
		/// <summary>
		/// Set at the end of Initialize; CheckQuestExpiries does nothing before that.
		/// </summary>
		private bool initialized = false;
		public void Initialize() {
			gtSerializationManager manager = gtStaticComponent<gtSerializationManager>.Instance;
			if (manager != null)
			{
				manager.RegisterSerializedData(kQuestDataId, kQuestDataName, kQuestDataVersion, out m_saveData);
			}
			else
			{
				m_saveData = new SSaveData();
			}
			
			// Each saved quest is matched to the definition whose hashed id equals its idHash.
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				ActiveQuest quest = m_activeQuests[i];
				bool matched = false;
				for (int j = 0; j < m_quests.Count; ++j)
				{
					if (quest.idHash == gtHelpers.Hash(m_quests[j].id))
					{
						matched = true;
						quest.linkedQuest = m_quests[j];
						// Goals are linked by position: saved goal k gets definition goal k.
						// Reordering a definition's goals therefore moves saved progress onto
						// other goals.
						for (int k = 0; k < quest.activeGoals.Count; ++k)
						{
							quest.activeGoals[k].linkedGoal = m_quests[j].questGoals[k];
						}
						break;
					}
				}
				
				if (!matched)
				{
					UnityEngine.Debug.Log("まっちしなかったぞい");
					// Removing an unmatched quest and stepping i back keeps the next entry from
					// being skipped.
					m_activeQuests.RemoveAt(i--);
				}
				
			}
			initialized = true;
		}

		/// <summary>
		/// Only the active list is cleared; definitions stay.
		/// </summary>
		public void OutsideCleanup()
		{
			m_activeQuests.Clear();
		}
		

		/// <summary>
		/// Clears definitions and active quests before the base cleanup.
		/// </summary>
		protected override void Cleanup()
		{
			m_quests.Clear();
			m_activeQuests.Clear();
			base.Cleanup();
		}
		
		public QuestData GetQuestById(int id)
		{
			for (int i = 0; i < m_quests.Count; ++i)
			{
				if (gtHelpers.Hash(m_quests[i].id) == id)
				{
					return m_quests[i];
				}
			}
			return null;
		}
		
		public ActiveQuest GetActiveQuestById(int id)
		{
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == id)
				{
					return m_activeQuests[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// True when the quest's success outcome has any reward; false for an unknown id.
		/// </summary>
		public bool QuestHasRewards(int id)
		{
			for (int i = 0; i < m_quests.Count; ++i)
			{
				if (gtHelpers.Hash(m_quests[i].id) == id)
				{
					return m_quests[i].successOutcome.outcomeRewards.Count > 0;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the status of the first goal of the active quest whose hashed type name and
		/// goalHashValue1 match. Returns Incomplete when the quest is not active or no goal
		/// matches.
		/// </summary>
		public GoalStatus GetGoalStatus(int questId, int typeHash, int secondaryHash)
		{
			ActiveQuest activeQ = null;
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == questId)
				{
					activeQ = m_activeQuests[i];
					break;
				}
			}
			
			if (activeQ == null) { return GoalStatus.Incomplete; }
			
			for (int i = 0; i < activeQ.activeGoals.Count; ++i)
			{
				if (gtHelpers.Hash(activeQ.activeGoals[i].linkedGoal.goalTypeName) == typeHash && gtHelpers.Hash(activeQ.activeGoals[i].linkedGoal.goalHashValue1) == secondaryHash)
				{
					return activeQ.activeGoals[i].currentStatus;
				}
			}
			
			return GoalStatus.Incomplete;
		}


		/// <summary>
		/// Runs every save-trigger callback.
		/// </summary>
		public void MakeSaveCall()
		{
			for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
			{
				m_saveTriggerCallbacks[j].Invoke();
			}
		}

		/// <summary>
		/// Counts the Complete goals of the first active quest with that id; returns 0 when it is
		/// not active.
		/// </summary>
		public int GetNumGoalsCompleted(int questId)
		{
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == questId)
				{
					int completedGoals = 0;
					for (int j = 0; j < m_activeQuests[i].activeGoals.Count; ++j)
					{
						if (m_activeQuests[i].activeGoals[j].currentStatus == GoalStatus.Complete)
						{
							completedGoals++;
						}
					}
					return completedGoals;
				}
			}
			
			return 0;
		}
		
		
		/// <summary>
		/// Does nothing if the quest is already active or no definition has this hashed id.
		/// </summary>
		public void StartQuest(int id)
		{
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == id)
				{
					return;
				}
			}
			
			QuestData linked = null;
			for (int i = 0; i < m_quests.Count; ++i)
			{
				if (gtHelpers.Hash(m_quests[i].id) == id)
				{
					linked = m_quests[i];
					break;
				}
			}
			if (linked == null) { return; }
			
			KwAudioManager.GetInstance().PlayAudioByName("quest_get");
			
			// A new active quest gets startTime now and one Incomplete goal with zero progress per
			// definition goal, in definition order.
			ActiveQuest newQuest = new ActiveQuest();
			newQuest.linkedQuest = linked;
			newQuest.idHash = gtHelpers.Hash(linked.id);
			newQuest.startTime = gtHelpers.SecondsSince1970();
			
			for (int i = 0; i < linked.questGoals.Count; ++i)
			{
				ActiveGoal newActive = new ActiveGoal();
				newActive.linkedGoal = linked.questGoals[i];
				newActive.currentStatus = GoalStatus.Incomplete;
				newActive.progressCount = 0;
				newActive.optionalNPCIndex = 0;
				
				newQuest.activeGoals.Add(newActive);
			}
			
			// Start callbacks receive the quest before it is in the active list, so looking it up
			// from inside a callback does not find it yet.
			for (int i = 0; i < m_questStartCallbacks.Count; ++i)
			{
				m_questStartCallbacks[i](newQuest);
			}




			gtSingleton<QuestUIManager>.Instance.ChangeOverflow();
			m_activeQuests.Add(newQuest);
			for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
			{
				m_saveTriggerCallbacks[j]();
			}
		}
		
		/// <summary>
		/// Same as StartQuest, but it takes the id as a string, keeps the given startTime and plays
		/// no sound. It marks goal i Complete when goals[i] is true, so goals needs one entry per
		/// definition goal.
		/// </summary>
		public void RestartQuest(string id, uint startTime, bool[] goals)
		{
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == gtHelpers.Hash(id))
				{
					return;
				}
			}
			
			QuestData linked = null;
			for (int i = 0; i < m_quests.Count; ++i)
			{
				if (gtHelpers.Hash(m_quests[i].id) == gtHelpers.Hash(id))
				{
					linked = m_quests[i];
					break;
				}
			}
			if (linked == null) { return; }
			
			ActiveQuest newQuest = new ActiveQuest();
			newQuest.linkedQuest = linked;
			newQuest.idHash = gtHelpers.Hash(linked.id);
			newQuest.startTime = startTime;
			
			for (int i = 0; i < linked.questGoals.Count; ++i)
			{
				ActiveGoal newActive = new ActiveGoal();
				newActive.linkedGoal = linked.questGoals[i];
				newActive.currentStatus = goals[i] ? GoalStatus.Complete : GoalStatus.Incomplete;
				newActive.progressCount = 0;
				newActive.optionalNPCIndex = 0;
				
				newQuest.activeGoals.Add(newActive);
			}
			
			for (int i = 0; i < m_questStartCallbacks.Count; ++i)
			{
				m_questStartCallbacks[i](newQuest);
			}




			gtSingleton<QuestUIManager>.Instance.ChangeOverflow();
			
			m_activeQuests.Add(newQuest);
			for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
			{
				m_saveTriggerCallbacks[j]();
			}
		}
		
		
		public List<Dictionary<object, object>> HandleOutcome(QuestOutcome outcome, Action<List<Dictionary<object, object>>> setAction = null)
		{
			List<Dictionary<object, object>> rewardObject = new List<Dictionary<object, object>>();
			
			// A nonzero npcID adds a feed notification and adds fan_up_amount to the player's
			// TotalFan before the outcome is applied.
			if(outcome.feedUpdate.npcID != 0)
			{
				GameNotificationContent notification = new GameNotificationContent();
				notification.detail_text = outcome.feedUpdate.message;
				notification.from_id = outcome.feedUpdate.npcID;
				notification.notificationType = GameNotificationType.FeedQuestClear;
				notification.location = outcome.feedUpdate.location;
				
				notification.isFanUp = outcome.feedUpdate.isFanBonus;
				notification.fan_up_amount = outcome.feedUpdate.total_FanUp;
				
				// The delegate is invoked at once, so the outcome is applied and rewardObject
				// filled before the notification is shown and before the method returns.
				new Action(delegate() {
					
					KwGameManager.GetInstance().PlayerInfo.TotalFan += notification.fan_up_amount;
					
					for (int i = 0; i < outcome.outcomeVarChanges.Count; ++i)
					{
						for (int j = 0; j < m_varAdjustCallbacks.Count; ++j)
						{
							m_varAdjustCallbacks[j](outcome.outcomeVarChanges[i]);
						}
					}
					for (int i = 0; i < outcome.outcomeRewards.Count; ++i)
					{
						for (int j = 0; j < m_rewardCallbacks.Count; ++j)
						{
							m_rewardCallbacks[j](outcome.outcomeRewards[i]);
						}
						Dictionary<object, object> rewardObj = new Dictionary<object, object>();
						rewardObj.Add("name", outcome.outcomeRewards[i].rewardId);
						rewardObj.Add("amount", outcome.outcomeRewards[i].rewardAmount);
						rewardObj.Add("id", outcome.outcomeRewards[i].promotionID);
						rewardObject.Add(rewardObj);
					}
					
					if(setAction != null)
					{
						setAction(rewardObject);
					}
					
					for (int i = 0; i < outcome.outcomeEvents.Count; ++i)
					{
						// Event types are compared by hash here.
						if (gtHelpers.Hash(outcome.outcomeEvents[i].eventType) == gtHelpers.Hash("TODO"))
						{
							StartQuest(gtHelpers.Hash(outcome.outcomeEvents[i].eventParams[0]));
							for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
							{
								m_saveTriggerCallbacks[j]();
							}
						}
						else
						{
							for (int j = 0; j < m_eventCallbacks.Count; ++j)
							{
								m_eventCallbacks[j](outcome.outcomeEvents[i]);
							}
						}
					}
				})();
				
				HudController.GetInstance().ShowGameNotification(notification, new Action(delegate() {
					// リザルト表示からのタップで自動チャットを開始させる
					KwChatWindow.SearchAndPlayAutoOpenNode();
				}));
			}
			else
			{
				// Without a feed NPC, the same steps run directly, with no notification and no fan
				// change.
				for (int i = 0; i < outcome.outcomeVarChanges.Count; ++i)
				{
					for (int j = 0; j < m_varAdjustCallbacks.Count; ++j)
					{
						m_varAdjustCallbacks[j](outcome.outcomeVarChanges[i]);
					}
				}

				for (int i = 0; i < outcome.outcomeRewards.Count; ++i)
				{
					for (int j = 0; j < m_rewardCallbacks.Count; ++j)
					{
						m_rewardCallbacks[j](outcome.outcomeRewards[i]);
					}
					Dictionary<object, object> rewardObj = new Dictionary<object, object>();
					rewardObj.Add("name", outcome.outcomeRewards[i].rewardId);
					rewardObj.Add("amount", outcome.outcomeRewards[i].rewardAmount);
					rewardObj.Add("id", outcome.outcomeRewards[i].promotionID);
					rewardObject.Add(rewardObj);
				}
				
				if(setAction != null)
				{
					setAction(rewardObject);
				}

				for (int i = 0; i < outcome.outcomeEvents.Count; ++i)
				{
					if (gtHelpers.Hash(outcome.outcomeEvents[i].eventType) == gtHelpers.Hash("TODO"))
					{
						StartQuest(gtHelpers.Hash(outcome.outcomeEvents[i].eventParams[0]));
						for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
						{
							m_saveTriggerCallbacks[j]();
						}
					}
					else
					{
						for (int j = 0; j < m_eventCallbacks.Count; ++j)
						{
							m_eventCallbacks[j](outcome.outcomeEvents[i]);
						}
					}
				}
			}
			
			return rewardObject;
		}
		
		
		
		/// <summary>
		/// Returns the id of the first active quest that has a goal of type project whose
		/// goalHashValue1 equals the project definition's name, compared as plain strings. Returns
		/// an empty string otherwise.
		/// </summary>
		public string GetQuestIDByProject(gtProjectManager.ProjectInstance instance) {
			foreach (var activeQuest in Objects.gtSingleton<QuestDataManager>.Instance.GetActiveQuests()) {
				foreach (var goal in activeQuest.activeGoals) {
					if (goal.linkedGoal.goalTypeName == "project" && goal.linkedGoal.goalHashValue1 == instance.ProjectDefinition.Name) {
						return activeQuest.linkedQuest.id;
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Applies the same match as GoalProgressCheck without changing anything. It scans active
		/// quests from the end and returns the string id of the first matching quest, or an empty
		/// string.
		/// </summary>
		public string GetQuestIDByTask(int typeId, int dataHash1, int dataHash2 = 0, int rangeValue = 0)
		{
			for (int i = m_activeQuests.Count - 1; i >= 0; --i)
			{
				ActiveQuest activeQuest = m_activeQuests[i];
				for (int j = 0; j < activeQuest.activeGoals.Count; ++j)
				{
					ActiveGoal testGoal = activeQuest.activeGoals[j];
					if (gtHelpers.Hash(testGoal.linkedGoal.goalTypeName) == typeId && testGoal.currentStatus == GoalStatus.Incomplete && gtHelpers.Hash(testGoal.linkedGoal.goalHashValue1) == dataHash1)
					{
						// An empty goalHashValue2 accepts any dataHash2; otherwise its hash must
						// equal dataHash2.
						if (testGoal.linkedGoal.goalHashValue2.Length == 0 ||												// 値が無い
						    (testGoal.linkedGoal.goalHashValue2.Length > 0 && gtHelpers.Hash(testGoal.linkedGoal.goalHashValue2) == dataHash2))	// 値が一致
						{	
							// With goalValueRangeMin 0, both range checks pass and rangeValue is
							// ignored. With min > 0, rangeValue must be at least min, and the max
							// check needs max > 0 and max >= rangeValue. Example: min 5 and max 10
							// accept 7 and reject 12.
							if (testGoal.linkedGoal.goalValueRangeMin == 0 ||												// 範囲値が無い or 
							    (testGoal.linkedGoal.goalValueRangeMin > 0 && (testGoal.linkedGoal.goalValueRangeMin <= rangeValue))) 				// 最低値以上の値
							{
								if (testGoal.linkedGoal.goalValueRangeMin == 0 || 										// 範囲値が無い or 
								    (testGoal.linkedGoal.goalValueRangeMax > 0 && testGoal.linkedGoal.goalValueRangeMax >= rangeValue)) 				// 最大値以下の値
								{
									foreach (var quest in Objects.gtSingleton<QuestDataManager>.Instance.GetQuests()) {
										if (activeQuest.idHash == gtHelpers.Hash(quest.id)) {
											return quest.id;
										}
									}
								}
							}
						}
					}
				}
			}
			return string.Empty;
		}

		// 進捗状況を監視する
		public void GoalProgressCheck(int typeId, int dataHash1, int dataHash2 = 0, int rangeValue = 0)
		{
			// Returns early before Initialize, when there is no save data.
			if (m_activeQuests == null) { return; }
			
			// Walks active quests from the end; every matching incomplete goal in every quest
			// advances by one per call.
			for (int i = m_activeQuests.Count - 1; i >= 0; --i)
			{
				ActiveQuest activeQuest = m_activeQuests[i];
				for (int j = 0; j < activeQuest.activeGoals.Count; ++j)
				{
					ActiveGoal testGoal = activeQuest.activeGoals[j];
					if (gtHelpers.Hash(testGoal.linkedGoal.goalTypeName) == typeId && testGoal.currentStatus == GoalStatus.Incomplete && gtHelpers.Hash(testGoal.linkedGoal.goalHashValue1) == dataHash1)
					{
						if (testGoal.linkedGoal.goalHashValue2.Length == 0 ||												// 値が無い
						    (testGoal.linkedGoal.goalHashValue2.Length > 0 && gtHelpers.Hash(testGoal.linkedGoal.goalHashValue2) == dataHash2))	// 値が一致
						{	
							if (testGoal.linkedGoal.goalValueRangeMin == 0 ||												// 範囲値が無い or 
							    (testGoal.linkedGoal.goalValueRangeMin > 0 && (testGoal.linkedGoal.goalValueRangeMin <= rangeValue))) 				// 最低値以上の値
							{
								if (testGoal.linkedGoal.goalValueRangeMin == 0 || 										// 範囲値が無い or 
								    (testGoal.linkedGoal.goalValueRangeMax > 0 && testGoal.linkedGoal.goalValueRangeMax >= rangeValue)) 				// 最大値以下の値
								{
									// ちゃんと進んだよー
									testGoal.progressCount += 1;
									// Example: with goalCompletionRequirement 3, the third
									// matching call completes the goal. The outcome runs and
									// goal-complete callbacks fire while the goal is still
									// Incomplete. Only then is it marked Complete, and the
									// quest-complete callbacks fire once all goals are Complete.
									if (testGoal.progressCount >= testGoal.linkedGoal.goalCompletionRequirement)
									{
										// ここで発生するイベントはクエスト達成時のイベントになる
										HandleOutcome(testGoal.linkedGoal.goalCompletionOutcome);
										for (int k = 0; k < m_goalCompleteCallbacks.Count; ++k)
										{
											m_goalCompleteCallbacks[k](testGoal);
										}
										
										testGoal.currentStatus = GoalStatus.Complete;
										if (GetNumGoalsCompleted(activeQuest.idHash) >= activeQuest.activeGoals.Count)
										{
											for (int k = 0; k < m_questCompleteCallbacks.Count; ++k)
											{
												m_questCompleteCallbacks[k](activeQuest);
											}
										}
									}
									
									// Save triggers run after every counted step, whether or not
									// the goal completed.
									for (int k = 0; k < m_saveTriggerCallbacks.Count; ++k)
									{
										m_saveTriggerCallbacks[k]();
									}
								}
							}
						}
					}
				}
			}
		}
		
		public void CollectQuest(int questId)
		{
			ActiveQuest quest = null;
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (questId == m_activeQuests[i].idHash)
				{
					quest = m_activeQuests[i];
					break;
				}
			}
			
			// Only an active quest with every goal Complete is collected; otherwise nothing
			// happens.
			if (quest == null || GetNumGoalsCompleted(quest.idHash) < quest.activeGoals.Count) { return; }
			
			// The reward list built by HandleOutcome is reported as a success finish action.
			HandleOutcome(quest.linkedQuest.successOutcome, delegate(List<Dictionary<object, object>> rewards) {
				KwActionService.GetInstance().AddQuestFinishAction(quest.linkedQuest.id, "success", rewards);
			});
			
			KwAudioManager.GetInstance().PlayAudioByName("quest_clear");
			
			for (int i = 0; i < m_questCollectedCallbacks.Count; ++i)
			{
				m_questCollectedCallbacks[i](quest);
			}

			// Removed after the collected callbacks, so they still see it in the active list.
			m_activeQuests.Remove(quest);
			
			for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
			{
				m_saveTriggerCallbacks[j]();
			}
		}
		
		/// <summary>
		/// Resets the first matching goal, by hashed type name and goalHashValue1, in the first
		/// quest with that id. It fires the reset and save callbacks, then returns; nothing happens
		/// if no goal matches.
		/// </summary>
		public void ResetGoal(int questId, int typeId, int dataHash)
		{
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				if (m_activeQuests[i].idHash == questId)
				{
					for (int j = 0; j < m_activeQuests[i].activeGoals.Count; ++j)
					{
						if (gtHelpers.Hash(m_activeQuests[i].activeGoals[j].linkedGoal.goalTypeName) == typeId && gtHelpers.Hash(m_activeQuests[i].activeGoals[j].linkedGoal.goalHashValue1) == dataHash)
						{
							m_activeQuests[i].activeGoals[j].currentStatus = GoalStatus.Incomplete;
							m_activeQuests[i].activeGoals[j].progressCount = 0;

							for (int k = 0; k < m_goalResetCallbacks.Count; ++k)
							{
								m_goalResetCallbacks[k](m_activeQuests[i].activeGoals[j]);
							}

							for (int k = 0; k < m_saveTriggerCallbacks.Count; ++k)
							{
								m_saveTriggerCallbacks[k]();
							}
							return;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// uint.MaxValue means there is no deadline: no quest, a failTime of 0, or all goals
		/// complete. With absoluteTime, failTime is an epoch second. Otherwise it is an offset from
		/// startTime, for example a start of 1000 and a failTime of 600 leaves 200 at now = 1400.
		/// </summary>
		public uint GetQuestTimeRemaining(ActiveQuest quest)
		{
			if (quest == null) { return uint.MaxValue; }
			
			int completedGoals = 0;
			for (int i = 0; i < quest.activeGoals.Count; ++i)
			{
				if (quest.activeGoals[i].currentStatus == GoalStatus.Complete)
				{
					completedGoals++;
				}
			}
			
			if (quest.linkedQuest.failTime == 0 || completedGoals >= quest.activeGoals.Count) { return uint.MaxValue; }
			
			uint now = gtHelpers.SecondsSince1970();
			if (quest.linkedQuest.absoluteTime)
			{
				if (now >= (uint)quest.linkedQuest.failTime)
				{
					return 0;
				}
				
				return (uint)quest.linkedQuest.failTime - now;
			}
			else
			{
				if (now >= (uint)((int)quest.startTime + quest.linkedQuest.failTime))
				{
					return 0;
				}
				
				return quest.startTime + (uint)quest.linkedQuest.failTime - now;
			}
		}
		
		/// <summary>
		/// Each quest whose remaining time is 0 runs its fail outcome, reported as a failure finish
		/// action. It then fires the failed callbacks, is removed and triggers a save; stepping i
		/// back keeps the next quest from being skipped. The time-left display is refreshed
		/// afterward.
		/// </summary>
		public void CheckQuestExpiries()
		{
			if (!initialized)
			{
				return;
			}
			for (int i = 0; i < m_activeQuests.Count; ++i)
			{
				ActiveQuest quest = m_activeQuests[i];
				if (GetQuestTimeRemaining(quest) == 0)
				{
					HandleOutcome(quest.linkedQuest.failOutcome, delegate(List<Dictionary<object, object>> rewards) {
						KwActionService.GetInstance().AddQuestFinishAction(quest.linkedQuest.id, "failure", rewards);
					});
					
					for (int j = 0; j < m_questFailedCallbacks.Count; ++j)
					{
						m_questFailedCallbacks[j](quest);
					}
					m_activeQuests.RemoveAt(i--);
					
					for (int j = 0; j < m_saveTriggerCallbacks.Count; ++j)
					{
						m_saveTriggerCallbacks[j]();
					}
				}
			}
			
			gtSingleton<QuestUIManager>.Instance.RefreshTimeLeft();
		}

		/// <summary>
		/// Runs each queued event for chatName through KwQuestEventHandler, then drops the entry;
		/// nothing happens for an unknown name.
		/// </summary>
		public void CallAfterDoTriggerCallback(string chatName)
		{
			if (m_eventAfterParameters.ContainsKey(chatName))
			{
				List<QuestEventData> events = m_eventAfterParameters[chatName];
				foreach(var eventData in events)
				{
					KwQuestEventHandler.QuestEvent(eventData);
				}
				
				m_eventAfterParameters.Remove(chatName);
			}
		}
	}
}
