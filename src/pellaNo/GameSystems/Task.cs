/*
 * Drives one clickable, multi-click task placed on a marker object. Start builds a HUD canvas
 * holding a copy of the task's UI object and registers with gtTaskManager, keeping the completion
 * callback it returns; Definition and SaveData must be assigned by then, or the UI is hidden. Each
 * Progress call checks and spends costs, counts a click, grants a random per-click reward and
 * reports the action. Progressed then completes the task once the click count reaches the
 * definition's total. Completion grants rewards, applies variable changes and events, starts a
 * cooldown, resets the clicks, and notifies quests, the task manager and the active project.
 */
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Serialization;
using pellaNo.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace pellaNo.GameSystems
{
	public class Task : MonoBehaviour
	{
		
		private const string taskTableTypeId = "TKSD";
		private const string taskTableNamePrefix = "task_data";
		private const int variableTableVersion = 1;

		private TaskDefinition taskDefinition;
		private TaskSaveData saveData;
		/// <summary>
		/// Returned by gtTaskManager.RegisterTask in Start and invoked by CompleteTask; it stays
		/// null when no task manager existed at start-up.
		/// </summary>
		private gtTaskManager.TaskCompletedCallback taskCompleteCallback;
		/// <summary>
		/// Runtime copy created from the UIObject prefab in Start; SetActive and Start work on this
		/// copy, not on UIObject.
		/// </summary>
		private TaskUIObject taskUIObject;

		public string TaskDefinitionId;
		public TaskUIObject UIObject;
		public HuntPeck HuntAndPeck;
		/// <summary>
		/// Copied onto the created UI object's KwTaskUIObject component in Start, so it has to be
		/// set before Start runs.
		/// </summary>
		public bool isLeft = false;

		public TaskDefinition Definition
		{
			get { return taskDefinition; }
			set { taskDefinition = value; }
		}

		public TaskSaveData SaveData
		{
			get
			{
				return saveData;
			}
			set
			{
				saveData = value;
			}
		}
		
		/// <summary>
		/// Coroutine run when the component starts; it logs an error and stops early when no UI
		/// prefab is assigned.
		/// </summary>
		public virtual IEnumerator Start ()
		{
			if( UIObject == null )
			{
				gtLogger.LogError( "game", "Marker '{0}' is missing a task object", gameObject.name );
				yield break;
			}
			
			pellaNo.UI.gtCanvas taskCanvas = null;
			// Builds a canvas on the Hud sorting layer at this marker's origin and places the UI
			// copy at the canvas origin, with isLeft copied before the UI's Start is called; the
			// canvas is also added to KwGameManager.taskCanvasCache.
			if(taskCanvas == null)
			{
				taskCanvas = pellaNo.UI.gtCanvas.CreateUICanvas();
				taskCanvas.transform.SetParent(this.transform);
				taskCanvas.transform.localPosition = Vector3.zero;
				taskCanvas.canvas.sortingLayerName = "Hud";

				taskUIObject = pellaNo.UI.TaskUIObject.CreateObject<pellaNo.UI.TaskUIObject>( UIObject, "task_object" );
				taskUIObject.GetComponent<KwTaskUIObject>().isLeft = isLeft;
				taskUIObject.Start();
				taskUIObject.transform.SetParent(taskCanvas.transform);
				taskUIObject.transform.localPosition = Vector3.zero;
				KwGameManager.taskCanvasCache.Add(taskCanvas);
			}
			
			if( gtTaskManager.Exists() )
			{
				taskCompleteCallback = gtTaskManager.Instance.RegisterTask( this );
			}
			
			// Registration and the UI back-reference happen before the data check, so a task
			// without definition or save data is still known to the task manager.
			taskUIObject.SetTaskReference( this );
			
			// Without both a definition and save data there is nothing to show: the UI copy is
			// deactivated and the coroutine ends.
			if(taskDefinition == null || saveData == null)
			{
				taskUIObject.gameObject.SetActive(false);
				yield break;
			}

			// Tasks saved as inactive are hidden through SetActive, which also writes isActive
			// back as false.
			if(saveData.isActive == false)
			{
				SetActive( false );
			}	
			
			yield return 0;
		}


		/// <summary>
		/// Mirrors the registration in Start; it is skipped if the manager no longer exists.
		/// </summary>
		public void OnDestroy()
		{
			if(gtTaskManager.Exists())
			{
				gtTaskManager.Instance.UnRegisterTask( this );
			}
		}

		/// <summary>
		/// Handles one click. Only when the task is not yet complete and every cost is affordable
		/// are the costs spent, the click counted and a per-click reward rolled; otherwise it
		/// changes nothing and returns false. The quest ID is looked up by task first and replaced
		/// by the project's quest ID when a project is active. Completion itself is left to
		/// Progressed.
		/// </summary>
		public virtual bool Progress()
		{
			// CheckAndSpendCosts sees totalClicks before the increment, so first-time costs apply
			// to the click that moves the count from 0 to 1.
			if( IsTaskCompleted() == false && CheckAndSpendCosts() )
			{
				++saveData.totalClicks;
				
				// Null when the definition has no per-click rewards; the null is passed on to the
				// action service as is.
				Dictionary<object, object> rewardDict = GetPerClickRewards();
				string questID = QuestDataManager.Instance.GetQuestIDByTask(gtHelpers.Hash("task"), Definition.TaskIdHash);
				string projectName = string.Empty;
				
				if(gtProjectManager.Instance.CurrentActiveProject != null) {
					projectName = gtProjectManager.Instance.CurrentActiveProject.ProjectDefinition.Name;
					questID = QuestDataManager.Instance.GetQuestIDByProject(gtProjectManager.Instance.CurrentActiveProject);
				}
				
				KwActionService.GetInstance().AddTaskProcessAction(this, rewardDict, questID, projectName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Call after Progress. Example: with TotalClicks 3, the third successful Progress brings
		/// the count to 3, and this call then runs CompleteTask, which resets the count, and
		/// returns true.
		/// </summary>
		public virtual bool Progressed()
		{
			bool result = false;
			
			if( IsTaskCompleted() )
			{
				CompleteTask();
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Stores the flag in the save data when there is any, then shows or hides the UI copy,
		/// which only exists once Start has created it.
		/// </summary>
		public virtual void SetActive( bool isActive )
		{
			if(saveData != null)
			{
				saveData.isActive = isActive;
			}
			if( isActive )
			{
				taskUIObject.ShowTask();
			}
			else
			{
				taskUIObject.HideTask();
			}
			
		}
		
		/// <summary>
		/// cooldownLeft holds an absolute time in seconds since 1970, so the task is available once
		/// the current time reaches it and every variable requirement holds; 0 means no cooldown.
		/// </summary>
		public virtual bool IsAvailable()
		{
			return CheckVarReqs() && saveData.cooldownLeft <= gtHelpers.SecondsSince1970( false );
		}
		
		public virtual bool IsActive()
		{
			return saveData.isActive;
		}
		
		public virtual bool IsDisabled()
		{
			// Besides the explicit isDisabled flag, a task that names a previous task counts as
			// disabled until it is made active.
			return saveData.isDisabled || (!string.IsNullOrEmpty( Definition.PrevTaskId ) && IsActive() == false);
		}
		
		public virtual void SetDisabled( bool disabled )
		{
			saveData.isDisabled = disabled;
		}
		
		/// <summary>
		/// Example: TotalClicks 5 and a count of 5 or more gives true; a TotalClicks of 0 or less
		/// makes the task complete from the start.
		/// </summary>
		protected virtual bool IsTaskCompleted()
		{
			return saveData.totalClicks >= Definition.TotalClicks;
		}
		
		/// <summary>
		/// Order matters: rewards, variable changes and events come first, then the cooldown and
		/// click reset, then quest progress and the manager callback, and the project check last.
		/// </summary>
		protected virtual void CompleteTask()
		{
			for( int index = 0; index < Definition.Rewards.Count; index++ )
			{
				gtRewardManager.Instance.GenerateReward( gameObject.transform.position, Definition.Rewards[index].Name, Definition.Rewards[index].Amount );
			}
			
			for( int index = 0; index < Definition.VarChanges.Count; index++ )
			{
				TaskVarChange change = Definition.VarChanges[index];
				int value = gtVariableTable.GetValue( change.NameHash );
				
				// Only "set" and "change" alter the value; any other type writes the unchanged
				// value back. Example: with a stored 7, change +3 gives 10 and set 3 gives 3.
				switch( change.Type )
				{
					case "set": value = change.Amount; break;
					case "change": value += change.Amount; break;
				}
				
				gtVariableTable.SetValue( change.NameHash, value );
			}
			
			for( int index = 0; index < Definition.Events.Count; index++ )
			{
				gtGameManager.instance.HandledGameEvent( Definition.Events[index] );
			}

			if( HuntAndPeck != null )
			{
				HuntAndPeck.PlayAnimation();
			}

			// Turns the cooldown into an absolute deadline that IsAvailable compares against, e.g.
			// now 1000 plus Cooldown 60 gives 1060.
			saveData.cooldownLeft = gtHelpers.SecondsSince1970( false ) + (uint)Definition.Cooldown;
			// With the count back at 0 the task can be repeated after the cooldown, and its
			// first-time costs are charged again.
			saveData.totalClicks  = 0;

			if( QuestDataManager.Exists() ) {
				QuestDataManager.Instance.GoalProgressCheck(gtHelpers.Hash("task"), Definition.TaskIdHash);
			}
			
			taskCompleteCallback( this );
			
			if( gtProjectManager.Instance.CurrentActiveProject != null ) {
				gtProjectManager.ProjectInstance projectInstance = gtProjectManager.Instance.CurrentActiveProject;
				// Shows the HUD loading object when project progress plus the not yet triggered
				// progress from the reward manager reaches the role's target, e.g. 80 + 20 against
				// a target of 100.
				int retriggerProjectPerformance = gtRewardManager.Instance.GetAllUntrggierProjectProgress();
				if( projectInstance.Progress + retriggerProjectPerformance >= projectInstance.ProjectRole.TargetPerformance ) {
					HudController.GetInstance().LoadingObj.SetActive(true);
				}
			}
			
		}
		
		/// <summary>
		/// Each requirement's Ranges list is read as inclusive min/max pairs, and the variable must
		/// lie inside every pair. Example: Ranges {0, 10, 5, 20} accepts values 5 to 10, while 4
		/// fails the second pair. With no requirements the result is true.
		/// </summary>
		private bool CheckVarReqs()
		{
			for( int index = 0; index < Definition.VarReqs.Count; index++ )
			{
				int value = gtVariableTable.GetValue( Definition.VarReqs[index].Name );
				
				for( int rangeIndex = 0; rangeIndex < Definition.VarReqs[index].Ranges.Count; rangeIndex += 2 )
				{
					if( value < Definition.VarReqs[index].Ranges[rangeIndex] || value > Definition.VarReqs[index].Ranges[rangeIndex+1] )
					{
						return false;
					}
				}
			}
			
			return true;
		}
	
		/// <summary>
		/// Picks one per-click reward at random, rolls its amount, spawns it at the marker and
		/// returns its name and amount in a dictionary; null when the list is empty.
		/// </summary>
		private Dictionary<object, object> GetPerClickRewards()
		{
			if( Definition.PerClickRewards.Count > 0 )
			{
				int index = Random.Range( 0, Definition.PerClickRewards.Count );
				// Unity's integer Random.Range excludes the upper bound, so Min 1 and Max 4 yields
				// 1, 2 or 3.
				int amount = Random.Range( Definition.PerClickRewards[index].Min, Definition.PerClickRewards[index].Max );
				
				Dictionary<object, object> rewardDict = new Dictionary<object, object>();
				rewardDict.Add( "name", Definition.PerClickRewards[index].Name );
				rewardDict.Add( "amount", amount );
				gtRewardManager.Instance.GenerateReward( gameObject.transform.position, Definition.PerClickRewards[index].Name, amount );
				
				return rewardDict;
			}
			return null;
		}
		
		/// <summary>
		/// Checks every applicable cost before spending any, so a click pays either all costs or
		/// none. First-time costs only count while totalClicks is 0. Because of &amp;&amp;,
		/// checking stops at the first unaffordable cost.
		/// </summary>
		private bool CheckAndSpendCosts()
		{
			bool result = true;
			
			if( saveData.totalClicks == 0 )
			{
				for( int index = 0; index < Definition.FirstTimeCosts.Count; index++ )
				{
					result = result && gtGameManager.instance.CheckCost( Definition.FirstTimeCosts[index].Name.Hash( ), Definition.FirstTimeCosts[index].Amount );
				}
			}
			
			for( int index = 0; index < Definition.PerClickCosts.Count; index++ )
			{
				result = result && gtGameManager.instance.CheckCost( Definition.PerClickCosts[index].Name.Hash( ), Definition.PerClickCosts[index].Amount );
			}
			
			if( result )
			{
				this.SpendCosts();
			}
			
			return result;
		}
		
		/// <summary>
		/// Must pick the same costs as CheckAndSpendCosts, which calls it only after all checks
		/// passed and while totalClicks is still unchanged.
		/// </summary>
		private void SpendCosts()
		{
			if( saveData.totalClicks == 0 )
			{
				for( int index = 0; index < Definition.FirstTimeCosts.Count; index++ )
				{
					gtGameManager.instance.SpendCost( Definition.FirstTimeCosts[index].Name.Hash( ), Definition.FirstTimeCosts[index].Amount );
				}
			}
			
			for( int index = 0; index < Definition.PerClickCosts.Count; index++ )
			{
				gtGameManager.instance.SpendCost( Definition.PerClickCosts[index].Name.Hash( ), Definition.PerClickCosts[index].Amount );
			}
		}
	}
}
