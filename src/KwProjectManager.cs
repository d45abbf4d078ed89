/*
 * Specializes the generic project manager for this game. The parse and create overrides ignore
 * their type argument and ask the base for the My* subclasses, and the casts here assume the base
 * builds objects of the requested type. On start it logs the action with the related quest,
 * re-initializes any invite markers and logs the description. On scene load and on progress it
 * refreshes the location HUD. On end it checks quest goals, spawns each reward at the mouse
 * position, logs the finish, refreshes the HUD and chat, then marks the game for saving.
 */
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;
using pellaNo;
using pellaNo.Objects;


public class KwProjectManager : gtProjectManager
{
	/// <summary>
	/// Count sits last, so its value, 5, equals the number of members before it, None included.
	/// </summary>
	public enum ProjectType
	{
		None,
		Professional,
		Date,
		Starbeans,
		VegasReview,
		Count
		
	}
	
	public enum ProjectPlatform
	{
		Photoshoot,
		Modelling,
		Acting,
		Appearance,
		Special,
		Unknown
	}
	
	public class MyProjectDefinition : gtProjectManager.ProjectDefinition
	{
		public string Description						= "default";
	}

	public class MyProjectInstance : gtProjectManager.ProjectInstance
	{
		public uint TimeSinceLastProgression;
	}

	public class MyProjectScene : gtProjectManager.ProjectScene
	{
		public string Description;
	}

	public string tempProjectInstanceForSceneLoad = string.Empty;
	
	/// <summary>
	/// Looks up the quest tied to the project first, so the action record carries the project name,
	/// the current scene, that quest id and the partner id, which is 0 when none is passed.
	/// </summary>
	protected override void ProjectStarted(gtProjectManager.ProjectInstance projectInstance, int partner_id = 0)
	{
		var questDataManager = gtSingleton<QuestDataManager>.Instance;
		
		var questId = questDataManager.GetQuestIDByProject(projectInstance);
		
		KwActionService.GetInstance().AddProjectStartAction(projectInstance.ProjectDefinition.Name, gtGameManager.currentLocation.SceneName, questId, partner_id);

		// Both invite markers are optional in the scene. Each one found is re-initialized and a
		// missing one is skipped.
		var projectInviteMarker = FindObjectOfType<ProjectInviteMarker>();
		if (projectInviteMarker != null)
		{
			projectInviteMarker.Initialize();
		}

		var eventInviteMarker = FindObjectOfType<EventInviteMarker>();
		if (eventInviteMarker != null)
		{
			eventInviteMarker.Initialize();
		}

		// The cast holds because ParseProjectFile below always produces a MyProjectDefinition.
		var projectDef = (MyProjectDefinition)projectInstance.ProjectDefinition;
		gtLogger.Log("ExampleProjectManager", "SomeValue: {0}", projectDef.Description);

	}


	/// <summary>
	/// Quest goals are checked only if the quest manager exists. After that the invite marker is
	/// hidden, rewards are spawned, the finish is logged, and the HUD and chat windows are
	/// refreshed before the save is requested.
	/// </summary>
	protected override void ProjectEnded(gtProjectManager.ProjectInstance projectInstance, List<Dictionary<object,object>> rewards)
	{
		if (gtSingleton<QuestDataManager>.Exists())
		{
			gtSingleton<QuestDataManager>.Instance.GoalProgressCheck(gtHelpers.Hash("project"), gtHelpers.Hash(projectInstance.ProjectDefinition.Name), 0, 0);
		}

		var projectInviteMarker = FindObjectOfType<ProjectInviteMarker>();
		if (projectInviteMarker != null)
		{
			projectInviteMarker.gameObject.SetActive(false);
		}

		foreach (var reward in rewards)
		{
			// Each reward dictionary needs "name" and "amount" entries. amount goes through
			// Convert.ToInt32, so a boxed long 50 and the string "50" both become 50.
			gtStaticComponent<gtRewardManager>.Instance.GenerateReward(Input.mousePosition, reward["name"].ToString(), System.Convert.ToInt32(reward["amount"]));
		}

		// KwActionLog
		KwActionService.GetInstance().AddProjectFinishAction(projectInstance, rewards);

		RefreshProjectUI(projectInstance);
		
		gtSingleton<KwChatUIManager>.Instance.RefreshChatWindows();
		KwGameManager.Instance.MarkForSave(false);
	}


	protected override void ProjectSceneLoaded(gtProjectManager.ProjectInstance projectInstance)
	{
		RefreshProjectUI(projectInstance);
		ProgressProject(projectInstance, 0);


		HudController.GetInstance().ShowMiniGameHud();
		// The mini-game is set up from the first definition variable's value and the definition
		// type, so a definition needs at least one variable.
		HudController.GetInstance().MiniGameHudController.InitializeMiniGame(projectInstance.ProjectDefinition.Variables[0].Value, projectInstance.ProjectDefinition.Type);
	}


	protected override void ProjectProgressed(gtProjectManager.ProjectInstance projectInstance, int amountProgressed)
	{
		// The progressed amount is not used here. The method only refreshes the HUD and marks the
		// game for saving.
		RefreshProjectUI(projectInstance);
		
		KwGameManager.Instance.MarkForSave(true);
	}

	
	/// <summary>
	/// Always asks the base for a MyProjectDefinition, whatever T is. project_description is
	/// optional: without it Description keeps "default", and a non-string value makes the cast
	/// throw.
	/// </summary>
	protected override gtProjectManager.ProjectDefinition ParseProjectFile<T>(string filename, Dictionary<string, object> json)
	{
		var current = (MyProjectDefinition)base.ParseProjectFile<MyProjectDefinition>(filename, json);

		// Read our custom member from the json
		if (json.ContainsKey ("project_description"))
			current.Description = (string)json["project_description"];

		return current;
	}
	
	/// <summary>
	/// Follows the same pattern as ParseProjectFile. It always builds a MyProjectScene, and
	/// Description stays null when scene_description is absent.
	/// </summary>
	protected override gtProjectManager.ProjectScene ParseProjectScene<T>(Dictionary<string, object> projectSceneJson)
	{
		var current = (MyProjectScene)base.ParseProjectScene<MyProjectScene>(projectSceneJson);
		
		// Read our custom member from the json
		if (projectSceneJson.ContainsKey ("scene_description"))
			current.Description = (string)projectSceneJson["scene_description"];

		return current;
	}
	
	protected override gtProjectManager.ProjectInstance CreateProjectInstance<T>(gtProjectManager.ProjectDefinition projectDefinition)
	{
		var projectInstance = (MyProjectInstance)base.CreateProjectInstance<MyProjectInstance>(projectDefinition);

		// Set at creation to gtHelpers.SecondsSince1970(false), so the field starts as an absolute
		// time rather than zero.
		projectInstance.TimeSinceLastProgression = gtHelpers.SecondsSince1970(false);

		return projectInstance;
	}
	
	/// <summary>
	/// Only the active project shows progress. With project_name "Shoot", Progress 3 and
	/// TargetPerformance 10 the text reads "Shoot - 3/10". Any other instance sets the text to the
	/// current location name, and without an ExampleLocationHud in the scene nothing happens.
	/// </summary>
	void RefreshProjectUI (gtProjectManager.ProjectInstance projectInstance)
	{
		// Handle project UI stuff here
		ExampleLocationHud hud = FindObjectOfType<ExampleLocationHud> ();
		if (hud != null)
		{
			if (CurrentActiveProject == projectInstance)
			{
				string projectName = GetProjectVariable(projectInstance, "project_name");
				int progress = projectInstance.Progress;
				int targetPerformance = projectInstance.ProjectRole.TargetPerformance;
				hud.SetLocationText(string.Format("{0} - {1}/{2}", projectName, progress, targetPerformance));
			}
			else
			{
				hud.SetLocationText(gtGameManager.currentLocation.LocationName);
			}
		}
	}
	
	/// <summary>
	/// Scans the definition's variables in order and returns the first one whose name matches
	/// exactly. With no match it falls back to the literal "project".
	/// </summary>
	string GetProjectVariable (gtProjectManager.ProjectInstance projectInstance, string varName)
	{
		for (int i = 0; i < projectInstance.ProjectDefinition.Variables.Count; i++)
		{
			gtProjectManager.ProjectVar projectVar = projectInstance.ProjectDefinition.Variables[i];
			
			if (projectVar.Name == varName)
			{
				return projectVar.Value;
			}
		}
		
		return "project";
	}
}
