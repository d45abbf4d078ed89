using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using SimpleJSON;
using pellaNo.GameSystems;
using pellaNo.Objects;
using pellaNo.Serialization;

namespace pellaNo.Manager
{
	/// <summary>
	/// The task system. Task definitions come from the master data; a Task placed on a scene
	/// marker registers here and is matched to the definition with the same scene and anchor (the
	/// marker's object name). Categories of tasks are started and ended by the quest and project
	/// systems, and a task is shown only while:
	/// - its category is started (and, for a category showing only some of its tasks, it is one
	///   of the tasks picked at random for it),
	/// - the task it follows, if any, has been completed once,
	/// - it is not disabled, its variable ranges hold and its cooldown has run out.
	/// The per-task progress is saved through the serialization manager.
	/// </summary>
	public class gtTaskManager : gtStaticComponent<gtTaskManager>
	{
		public delegate void TaskCompletedCallback(Task task);

		private const string kSaveDataTypeId = "TKSD";
		private const string kSaveDataName = "task_data";
		private const int kSaveDataVersion = 1;

		/// <summary>
		/// The progress of every task met so far, keyed by the hash of its scene and anchor.
		/// </summary>
		public class SaveData : IGtSerializable
		{
			public Dictionary<int, TaskSaveData> tasks = new Dictionary<int, TaskSaveData>();

			public BlErrorCode SerializeOut(gtBuffer buffer)
			{
				buffer.AppendValue(tasks.Count);
				foreach (KeyValuePair<int, TaskSaveData> entry in tasks)
				{
					buffer.AppendValue(entry.Key);
					buffer.AppendValue(entry.Value.totalClicks);
					buffer.AppendValue(entry.Value.cooldownLeft);
					buffer.AppendValue(entry.Value.isActive);
					buffer.AppendValue(entry.Value.isDisabled);
				}

				return BlErrorCode.kSuccess;
			}

			public BlErrorCode SerializeIn(gtBuffer buffer)
			{
				tasks.Clear();
				int count = buffer.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					int key = buffer.ReadInt32();
					TaskSaveData data = new TaskSaveData();
					data.totalClicks = buffer.ReadInt32();
					data.cooldownLeft = buffer.ReadUInt32();
					data.isActive = buffer.ReadBlBool();
					data.isDisabled = buffer.ReadBlBool();
					tasks[key] = data;
				}

				return BlErrorCode.kSuccess;
			}
		}

		private class Category
		{
			public TaskTypes type;
			public int displayAmount;
			// Unique id hashes of the tasks picked for a category that shows only some of them;
			// null until picked.
			public HashSet<int> picked;
		}

		private List<TaskDefinition> taskDefinitions = new List<TaskDefinition>();
		private List<Task> tasks = new List<Task>();
		private Dictionary<int, Category> categories = new Dictionary<int, Category>();
		private List<TaskCompletedCallback> completeCallbacks = new List<TaskCompletedCallback>();
		private SaveData saveData;

		protected override void OnAwake()
		{
			base.OnAwake();

			if (gtStaticComponent<gtSerializationManager>.Exists())
			{
				gtStaticComponent<gtSerializationManager>.Instance.RegisterSerializedData<SaveData>(kSaveDataTypeId, kSaveDataName, kSaveDataVersion, out saveData);
			}

			if (saveData == null)
			{
				saveData = new SaveData();
			}
		}

		/// <summary>
		/// Reads the task definitions from the "task" list of the master data on a worker thread,
		/// then calls onComplete on that thread. The new list replaces the old one as a whole.
		/// </summary>
		public void LoadTaskDataByMaster(JSONClass data, Action onComplete)
		{
			Thread thread = new Thread(delegate ()
			{
				List<TaskDefinition> definitions = new List<TaskDefinition>();
				JSONArray taskList = data != null ? data["task"].AsArray : null;
				if (taskList != null)
				{
					foreach (JSONNode root in taskList)
					{
						if (root.AsObject != null)
						{
							definitions.Add(ParseTaskDefinition(root.AsObject));
						}
					}
				}

				taskDefinitions = definitions;

				if (onComplete != null)
				{
					onComplete();
				}
			});

			thread.Start();
		}

		public void AddTaskCompleteCallback(TaskCompletedCallback callback)
		{
			completeCallbacks.Add(callback);
		}

		/// <summary>
		/// Gives the task its definition and saved progress, and returns the callback the task runs
		/// when it is completed. A task without a definition gets none and stays hidden.
		/// </summary>
		public TaskCompletedCallback RegisterTask(Task task)
		{
			if (!tasks.Contains(task))
			{
				tasks.Add(task);
			}

			int uniqueIdHash = gtHelpers.Hash(Application.loadedLevelName + "_" + task.gameObject.name);
			TaskDefinition definition = FindDefinition(uniqueIdHash);
			if (definition == null)
			{
				gtLogger.LogWarning("game", "No task definition for {0} in {1}", task.gameObject.name, Application.loadedLevelName);
				task.Definition = null;
				task.SaveData = null;
				return OnTaskCompleted;
			}

			task.Definition = definition;
			task.SaveData = GetSaveData(definition);
			task.SaveData.isActive = IsTaskShown(task);

			return OnTaskCompleted;
		}

		public void UnRegisterTask(Task task)
		{
			tasks.Remove(task);
		}

		/// <summary>
		/// Starts the category with the hash. amount is the number of its tasks shown, picked at
		/// random; int.MaxValue shows them all.
		/// </summary>
		public void StartCategory(TaskTypes type, int categoryHash, int amount)
		{
			Category category = new Category();
			category.type = type;
			category.displayAmount = amount;
			categories[categoryHash] = category;

			RefreshTasks();
		}

		public void EndCategory(int categoryHash)
		{
			categories.Remove(categoryHash);

			RefreshTasks();
		}

		/// <summary>
		/// Shows and hides the registered tasks by the rules above.
		/// </summary>
		public void RefreshTasks()
		{
			for (int i = tasks.Count - 1; i >= 0; --i)
			{
				Task task = tasks[i];
				if (task == null)
				{
					tasks.RemoveAt(i);
					continue;
				}

				if (task.Definition == null || task.SaveData == null)
				{
					continue;
				}

				bool shown = IsTaskShown(task);
				if (shown != task.SaveData.isActive)
				{
					task.SetActive(shown);
				}
			}
		}

		/// <summary>
		/// Cooldowns run out with time, so the tasks are checked again every frame.
		/// </summary>
		protected override void OnUpdate()
		{
			base.OnUpdate();

			RefreshTasks();
		}

		private void OnTaskCompleted(Task task)
		{
			for (int i = 0; i < completeCallbacks.Count; ++i)
			{
				completeCallbacks[i](task);
			}

			RefreshTasks();
		}

		private bool IsTaskShown(Task task)
		{
			TaskDefinition definition = task.Definition;

			Category category;
			if (!categories.TryGetValue(definition.CategoryIdHash, out category))
			{
				return false;
			}

			if (!IsPicked(category, definition))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(definition.PrevTaskId) && !IsCompletedOnce(definition.PrevTaskId))
			{
				return false;
			}

			return !task.SaveData.isDisabled && task.IsAvailable();
		}

		private bool IsPicked(Category category, TaskDefinition definition)
		{
			if (category.displayAmount == int.MaxValue)
			{
				return true;
			}

			if (category.picked == null)
			{
				List<TaskDefinition> candidates = new List<TaskDefinition>();
				List<TaskDefinition> definitions = taskDefinitions;
				for (int i = 0; i < definitions.Count; ++i)
				{
					if (definitions[i].CategoryIdHash == definition.CategoryIdHash)
					{
						candidates.Add(definitions[i]);
					}
				}

				category.picked = new HashSet<int>();
				while (category.picked.Count < category.displayAmount && candidates.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, candidates.Count);
					category.picked.Add(candidates[index].UniqueIdHash);
					candidates.RemoveAt(index);
				}
			}

			return category.picked.Contains(definition.UniqueIdHash);
		}

		/// <summary>
		/// A completed task has its cooldown end set, so a task has been completed once when that
		/// value is set.
		/// </summary>
		private bool IsCompletedOnce(string taskId)
		{
			List<TaskDefinition> definitions = taskDefinitions;
			for (int i = 0; i < definitions.Count; ++i)
			{
				if (definitions[i].TaskId == taskId)
				{
					TaskSaveData data;
					if (saveData.tasks.TryGetValue(definitions[i].UniqueIdHash, out data) && data.cooldownLeft > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		private TaskDefinition FindDefinition(int uniqueIdHash)
		{
			List<TaskDefinition> definitions = taskDefinitions;
			for (int i = 0; i < definitions.Count; ++i)
			{
				if (definitions[i].UniqueIdHash == uniqueIdHash)
				{
					return definitions[i];
				}
			}

			return null;
		}

		private TaskSaveData GetSaveData(TaskDefinition definition)
		{
			TaskSaveData data;
			if (!saveData.tasks.TryGetValue(definition.UniqueIdHash, out data))
			{
				data = new TaskSaveData();
				saveData.tasks[definition.UniqueIdHash] = data;
			}

			return data;
		}

		#region Master data

		// One task of the master data's "task" list:
		// { "id", "scene", "anchor", "category", "prev_task", "text", "type", "cooldown",
		//   "total_clicks", "per_click_costs": [{"name", "amount"}], "first_time_costs": [...],
		//   "rewards": [{"name", "amount"}], "per_click_rewards": [{"name", "min", "max"}],
		//   "var_reqs": [{"name", "ranges": [{"min", "max"}]}],
		//   "var_changes": [{"name", "set" or "change"}], "events": [{"name", "params": [...]}] }
		private static TaskDefinition ParseTaskDefinition(JSONClass data)
		{
			TaskDefinition definition = new TaskDefinition();
			definition.TaskId = data["id"].Value;
			definition.SceneName = data["scene"].Value;
			definition.AnchorId = data["anchor"].Value;
			definition.CategoryId = data["category"].Value;
			definition.PrevTaskId = data["prev_task"].Value;
			definition.TaskType = data["type"].Value;
			definition.Cooldown = data["cooldown"].AsInt;
			definition.TotalClicks = data["total_clicks"].AsInt;

			string text = data["text"].Value;
			if (gtScriptableObject<gtLocalizationManager>.Exists())
			{
				text = gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(text);
			}
			definition.Text = text;

			definition.PerClickCosts = ParseCurrencies(data, "per_click_costs");
			definition.FirstTimeCosts = ParseCurrencies(data, "first_time_costs");
			definition.Rewards = ParseCurrencies(data, "rewards");

			definition.PerClickRewards = new List<TaskReward>();
			foreach (JSONNode node in GetArray(data, "per_click_rewards"))
			{
				TaskReward reward = new TaskReward();
				reward.Name = node["name"].Value;
				reward.Min = node["min"].AsInt;
				reward.Max = node["max"].AsInt;
				definition.PerClickRewards.Add(reward);
			}

			definition.VarReqs = new List<TaskVarReq>();
			foreach (JSONNode node in GetArray(data, "var_reqs"))
			{
				TaskVarReq req = new TaskVarReq();
				req.Name = node["name"].Value;
				req.Ranges = new List<int>();
				JSONClass reqObject = node.AsObject;
				foreach (JSONNode range in GetArray(reqObject, "ranges"))
				{
					// A missing bound is open, as in the project requirements.
					JSONClass rangeObject = range.AsObject;
					req.Ranges.Add(rangeObject != null && rangeObject.ContainsKey("min") ? range["min"].AsInt : int.MinValue);
					req.Ranges.Add(rangeObject != null && rangeObject.ContainsKey("max") ? range["max"].AsInt : int.MaxValue);
				}
				definition.VarReqs.Add(req);
			}

			definition.VarChanges = new List<TaskVarChange>();
			foreach (JSONNode node in GetArray(data, "var_changes"))
			{
				TaskVarChange change = new TaskVarChange();
				change.Name = node["name"].Value;
				JSONClass changeObject = node.AsObject;
				// "set" wins when both keys appear, as for quest outcomes.
				if (changeObject != null && changeObject.ContainsKey("set"))
				{
					change.Type = "set";
					change.Amount = node["set"].AsInt;
				}
				else if (changeObject != null && changeObject.ContainsKey("change"))
				{
					change.Type = "change";
					change.Amount = node["change"].AsInt;
				}
				definition.VarChanges.Add(change);
			}

			definition.Events = new List<QuestEventData>();
			foreach (JSONNode node in GetArray(data, "events"))
			{
				QuestEventData eventData = new QuestEventData();
				eventData.eventType = node["name"].Value;
				eventData.eventParams = new List<string>();
				JSONClass eventObject = node.AsObject;
				foreach (JSONNode param in GetArray(eventObject, "params"))
				{
					eventData.eventParams.Add(param.Value);
				}
				definition.Events.Add(eventData);
			}

			return definition;
		}

		private static List<TaskCurrency> ParseCurrencies(JSONClass data, string key)
		{
			List<TaskCurrency> currencies = new List<TaskCurrency>();
			foreach (JSONNode node in GetArray(data, key))
			{
				TaskCurrency currency = new TaskCurrency();
				currency.Name = node["name"].Value;
				currency.Amount = node["amount"].AsInt;
				currencies.Add(currency);
			}

			return currencies;
		}

		/// <summary>
		/// The list under the key, or no entries when the key is missing or not a list.
		/// </summary>
		private static List<JSONNode> GetArray(JSONClass data, string key)
		{
			List<JSONNode> nodes = new List<JSONNode>();
			if (data == null || !data.ContainsKey(key))
			{
				return nodes;
			}

			JSONArray array = data[key].AsArray;
			if (array == null)
			{
				return nodes;
			}

			foreach (JSONNode node in array)
			{
				nodes.Add(node);
			}

			return nodes;
		}

		#endregion
	}
}
