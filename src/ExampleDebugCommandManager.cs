/*
 * Registers a set of debug-console commands and implements their handlers. Each handler takes the
 * command name and an argument array and returns a status string for the console. Initialize must
 * be called before any command can be reached. The handlers forward to quest, list, string,
 * command-buffer, UI-text and project managers, or build and send test web requests. The two
 * network commands store their request components in fields and share one completion callback that
 * logs the response. The command-buffer test passes a callback that logs each command while
 * commandBufferLimit is above zero.
 */
using UnityEngine;
using System.Collections.Generic;
using pellaNo;
using pellaNo.Objects;
using pellaNo.gtDebug;
using pellaNo.Manager;
using System;

public class ExampleDebugCommandManager : gtSingleton<ExampleDebugCommandManager>
{
	/// <summary>
	/// Latest request components created by the network test commands; each call replaces the
	/// stored reference with the component on a newly created GameObject.
	/// </summary>
	private pellaNo.Web.gtRequest testWWWPOSTRequest;
	private pellaNo.Web.gtRequest testWWWGETRequest;
	private pellaNo.Web.gtRequest testWWWERRORRequest;
	/// <summary>
	/// Checked by TestCommandBufferCallback, which returns false for every command while this is
	/// zero or less; nothing in this class changes it from 4.
	/// </summary>
	private int commandBufferLimit = 4;

	public ExampleDebugCommandManager() {
		
	}
	
	/// <summary>
	/// Registers each handler below with gtDebugConsole under a command name, a help description
	/// and a group ("example" or "proj"); the console cannot reach the handlers until this runs.
	/// </summary>
	public void Initialize()
	{
		pellaNo.gtDebug.gtDebugConsole.AddCommand("startquest", 	"Starts a quest.", 	"example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.StartQuest));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("completegoal", 	"Completes a goal that matches the data.",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.CompleteGoal));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("collectquest", 	"Collects a quest",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.CollectQuest));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("networkPOST", 	"Sends a test message using the blNetwork code.",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.TestPOSTMessage));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("networkGET", 	"Sends a test message using the blNetwork code.",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.TestGETMessage));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("testlist", 		"Tests the list manager functionality.",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.TestListManager));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("teststrings",	"Tests the string manager functionality.",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.TestStringManager));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("testcmb",		"Tests the CommandBufferManager by calling RunCommandBufferImmediate on the given file.", "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.TestCommandBuffer));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("abgroup",		"Prints your current AB group",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.PrintABGroup));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("resettext",		"Forces all UI Text objects in the scene to reset",  "example", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.ResetText));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("projdef",		"Prints currently active project deficit", "proj", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.PrintProjectDeficit));
		pellaNo.gtDebug.gtDebugConsole.AddCommand("projprgress",		"現在のプロジェクトの進捗を表示", "proj", new pellaNo.gtDebug.gtCommandInterpreter.DebugCommandCallback(this.PrintProjectProgress));
	}
	
	//*************
	// Quest-related hooks

	/// <summary>
	/// Start a quest given the quest's name.
	/// Usage:
	/// gtDebugConsole.Instance.SubmitCommand("startquest subject_greeting:introduce");
	/// </summary>
	/// <param name="commandName">The function name (used for printing debug output to the console).</param>
	/// <param name="args">The arguments given to the command.</param>
	/// <returns>The name of the quest</returns>
	private string StartQuest(string commandName, string[] args)
	{
		// An empty argument list is rejected; otherwise the arguments are re-joined with single
		// spaces so a multi-word quest name hashes as one string, e.g. args {"a", "b"} hash "a b".
		if (args.Length == 0)
		{
			return "Not enough args.";
		}

		string displayName = args[0];
		for (int i = 1; i < args.Length; ++i)
		{
			displayName += " " + (args[i]);
		}
		
		// When no QuestDataManager exists, the command still reports that the quest started even
		// though nothing was done.
		if (gtSingleton<QuestDataManager>.Exists())
		{
			gtSingleton<QuestDataManager>.Instance.StartQuest(pellaNo.gtHelpers.Hash(displayName));
		}
		return "Started quest " + displayName;
	}

	/// <summary>
	/// This function will be called when "completegoal" is issued to the command line.
	/// Usage:
	/// gtDebugConsole.Instance.SubmitCommand("completegoal subject_greeting:introduce greet_male:introduce");
	/// </summary>
	/// <param name="commandName">The function name (used for printing debug output to the console).</param>
	/// <param name="args">The arguments given to the command.</param>
	/// <returns>A status message</returns>
	private string CompleteGoal(string commandName, string[] args)
	{
		// Quest and goal names are required; the optional third and fourth arguments give a
		// context name and a progress amount, and both stay 0 when absent.
		if (args.Length < 2)
		{
			return "Not enough args.";
		}

		int questHash = pellaNo.gtHelpers.Hash(args[0]);
		int goalHash = pellaNo.gtHelpers.Hash(args[1]);
		int contextHash = 0;
		if (args.Length > 2)
		{
			contextHash = pellaNo.gtHelpers.Hash(args[2]);
		}
		int addProgressNum = 0;
		if (args.Length > 3)
		{
			// Convert.ToInt32 throws FormatException for non-numeric text, so a fourth argument
			// that is not a number aborts the command before any progress check.
			addProgressNum = Convert.ToInt32(args[3]);
		}

		if (gtSingleton<QuestDataManager>.Exists())
		{
			gtSingleton<QuestDataManager>.Instance.GoalProgressCheck(questHash, goalHash, contextHash, addProgressNum);
		}
		return "Attempted goal progress.";
	}
	
	/// <summary>
	/// Collect a quest given the quest's name.
	/// Usage:
	/// gtDebugConsole.Instance.SubmitCommand("collectquest subject_greeting:introduce");
	/// </summary>
	/// <param name="commandName">The function name (used for printing debug output to the console).</param>
	/// <param name="args">The arguments given to the command.</param>
	/// <returns>A status message</returns>
	private string CollectQuest(string commandName, string[] args)
	{
		if (args.Length == 0)
		{
			return "Not enough args.";
		}
		
		// Uses the same space-joining as StartQuest, so the collected name hashes identically to
		// the name given when the quest was started.
		string displayName = args[0];
		for (int i = 1; i < args.Length; ++i)
		{
			displayName += " " + (args[i]);
		}

		if (gtSingleton<QuestDataManager>.Exists())
		{
			gtSingleton<QuestDataManager>.Instance.CollectQuest(pellaNo.gtHelpers.Hash(displayName));
		}
		return "Attempted collecting a quest.";
	}
	
	//*************
	// Network-related functions
	/// <summary>
	/// Sends a test POST message using pellaNo.Web.gtRequest to the debug server's /msg/1 path. You'll need to enable networking in the GameManager first!
	/// </summary>
	private string TestPOSTMessage(string commandName, string[] args)
	{
		// A new GameObject carrying a gtRequest is created on every call; the field keeps only the
		// newest one.
		GameObject testObject = new GameObject("network_post", typeof(pellaNo.Web.gtRequest));
		testWWWPOSTRequest = testObject.GetComponent<pellaNo.Web.gtRequest>();
        
		// Show an example message
		int MSG_TYPE_OUTFIT = 10;
		string strSenderUUID = "001";
		string strReceiverUUID = "100";
		
		// Builds the message payload: an item/dialog block nested under msg_data, plus sender,
		// receiver, message type and minimum recipient version, all serialized to JSON below.
		Dictionary<string, object> msgData = new Dictionary<string, object>();
		msgData.Add("item_name", "c_hair_1");
		msgData.Add("dialog_title", "Unlock");
		msgData.Add("msg", "Thanks for playing!");
		msgData.Add("count", 1);
		
		string strMinRecipVer = "0.0.0";
		
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["msg_data"] = msgData;
		body["recip_uuid"] = strReceiverUUID;
		body["from_uuid"] = strSenderUUID;
		body["msg_type"] = MSG_TYPE_OUTFIT;
		body["min_recip_ver"] = strMinRecipVer;

		string json = MiniJSON.Json.Serialize(body, true);
		// Configures the request and subscribes debug_CompleteCallBack before sending, so the
		// response gets logged; the URL is the debug server's game path plus /msg/1.
		testWWWPOSTRequest.Init(5, true, true);
		testWWWPOSTRequest.CallOnComplete += debug_CompleteCallBack;
		testWWWPOSTRequest.Method = pellaNo.Web.gtRequest.RequestMethod.Post;
		testWWWPOSTRequest.BodyData = json;
		testWWWPOSTRequest.AppendUrl(gtStaticComponent<pellaNo.Manager.gtNetworkManager>.Instance.debugServer.gamePath + "/msg/1");
		
		// The request object is built before this check, so it exists even when the network is
		// disabled and nothing is sent.
		if (!gtGameManager.instance.disableNetwork) {
			testWWWPOSTRequest.Send("POST_REQUEST_KEY_PLACEHOLDER");
		} else {
			return "Network is disabled! Unable to send message, check your GameManager Settings";
		}
		
		return "test POST message sent!";
	}
	
	/// <summary>
	/// Sends a test GET message using pellaNo.Web.gtRequest to the debug server's /msg/1 path. You'll need to enable networking in the GameManager first!
	/// </summary>
	private string TestGETMessage(string commandName, string[] args)
	{
		// Same setup as TestPOSTMessage but with the Get method and no body.
		GameObject testObject = new GameObject("network_get", typeof(pellaNo.Web.gtRequest));
		testWWWGETRequest = testObject.GetComponent<pellaNo.Web.gtRequest>();
		testWWWGETRequest.Init(5, true, true);
		testWWWGETRequest.CallOnComplete += debug_CompleteCallBack;
		testWWWGETRequest.Method = pellaNo.Web.gtRequest.RequestMethod.Get;
		testWWWGETRequest.AppendUrl(gtStaticComponent<pellaNo.Manager.gtNetworkManager>.Instance.debugServer.gamePath + "/msg/1");
		
		if (!gtGameManager.instance.disableNetwork) {
			testWWWGETRequest.Send("GET_REQUEST_KEY_PLACEHOLDER");
		} else {
			return "Network is disabled! Unable to send message, check your GameManager Settings";
		}
		
		return "test GET message sent!";
	}

	//! Our callback for the test requests.
	private void debug_CompleteCallBack(pellaNo.Web.gtResponse response)
	{
		// The start and end markers are logged even when response is null; status, headers and
		// body are logged only for a non-null response.
		gt.gtLogger.Log("Callback happened!");
		if (response != null) {
			string strData = response.ResponseString;
			gt.gtLogger.Log("web", "Got response with status code {0}, {1}", response.StatusCode, response.GetStatusString());
			gt.gtLogger.Log("web", "{0}", response.headersToString());
			// Brackets are stripped from the body before it is logged
			if (!String.IsNullOrEmpty(strData)) {
				strData = strData.Replace("}", " ");
				strData = strData.Replace("{", " ");
				strData = strData.Replace("]", " ");
				strData = strData.Replace("[", " ");
				gt.gtLogger.Log("web", "BODY: {0}", strData);
			} else {
				gt.gtLogger.Log("web", "No Response Body");
			}
		}	
		gt.gtLogger.Log("Callback Ended!");
	}
	
	//*************
	// ListManager-related functions
	private string TestListManager(string commandName, string[] args)
	{
		// Exercises ListManager with fixed hashed list names: the item at index 1 of one list,
		// then a random item from another. The random item is also passed through FillInString, so
		// its raw and filled-in forms appear side by side.
		string concatString = string.Empty;
		concatString += "GetItemAtIndex => " + gtVariableTable.ListManager.GetItemAtIndex(pellaNo.gtHelpers.Hash("absorbed_breakup_neglect:absorbed"), 1) + "\n";
		string rando = gtVariableTable.ListManager.GetRandomItem(pellaNo.gtHelpers.Hash("acting_names:movie"));
		concatString += "GetRandomItem => " + rando + "\n"; 
		concatString += "FillInString(" + rando + ") => " + gtVariableTable.FillInString(rando) + "\n"; 

		return concatString;
	}
	
	//*************
	// StringManager-related functions
	private string TestStringManager(string commandName, string[] args)
	{
		// Looks up the fixed keys foo and bar through gtStringManager and prints each result on
		// its own line.
		string concatString = string.Empty;
		concatString += "foo: " + (gtScriptableObject<gtStringManager>.Instance.GetString(pellaNo.gtHelpers.Hash("foo"))) + "\n";
		concatString += "bar: " + (gtScriptableObject<gtStringManager>.Instance.GetString(pellaNo.gtHelpers.Hash("bar"))) + "\n";

		return concatString;
	}
	
	//*************
	// CommandBufferManager-related functions
	//--------------------------------
	//  testcmb <file name>
	//  e.g.,
	//      testcmb ice_sports
	private string TestCommandBuffer(string commandName, string[] args)
	{
		// Only args[0] is used, passed to RunCommandBuffer as the file to run; if the manager is
		// not registered as a static component, an error message is returned instead.
		if (args.Length == 0)
		{
			return "Usage: testcmb <file path>";
		}

		if (!gtStaticComponent<gtCommandBufferManager>.Exists())
		{
			return "CommandBufferManager doesn't exist, have you added it as a static component to the GameManager?";
		}
		else
		{
			gtStaticComponent<gtCommandBufferManager>.Instance.RunCommandBuffer(args[0], new gtCommandBufferManager.HandleCommandCB(TestCommandBufferCallback));
			return "Running command buffer...";
		}
	}
	
	//! Callback that we got a command from the CommandManager.
	bool TestCommandBufferCallback(pellaNo.Objects.gtCommand cmd)
	{
		// Returns false once commandBufferLimit is zero or less; otherwise logs the command name
		// and each parameter's name, value and runtime type, then returns true.
		if (commandBufferLimit <= 0)
		{
			return false;
		}

		gt.gtLogger.Log("CmdBuffer", "--- cmd: {0} ---", cmd.Name);
		foreach (KeyValuePair<string, object> paramDict in cmd.Parameters)
		{
			gt.gtLogger.Log("CmdBuffer", "PARAM | name: {0}, value: {1}, type: {2}", paramDict.Key, paramDict.Value, paramDict.Value.GetType());
		}

		return true;
	}
	
	// trace out the AB group
	// returns a string for data-driving debug commands
	private string PrintABGroup(string commandName, string[] args)
	{
		// Reads the stored ab_group integer twice, once for the log and once for the returned
		// string.
		gt.gtLogger.Log("DEBUG", "Your ABGroup is {0}", pellaNo.Utilities.PermData.GetInt("ab_group"));
		return System.Convert.ToString(pellaNo.Utilities.PermData.GetInt("ab_group"));
	}
	
	// forcibly refresh all the ui texts in the scene
	// returns a string for data-driving debug commands
	private string ResetText(string commandName, string[] args)
	{
		// Only a first argument of y, true or yes (in any letter case) sets updateText; any other
		// argument, or none, passes false to each ResetText.
		bool updateText = false;
		if (args.Length > 0)
		{
			if (args[0].ToLower() == "y" || args[0].ToLower() == "true" || args[0].ToLower() == "yes")
			{
				updateText = true;
			}
		}

		// FindObjectsOfType returns only active objects by default, so inactive texts are neither
		// reset nor counted.
		pellaNo.UI.gtUIText[] texts = GameObject.FindObjectsOfType<pellaNo.UI.gtUIText>() as pellaNo.UI.gtUIText[];
		for (int i = 0; i < texts.Length; ++i)
		{
			texts[i].ResetText(updateText);
		}
		return "Reset " + texts.Length + " text objects in scene";
	}
	
	
	private string PrintProjectDeficit(string commandName, string[] args)
	{
		// Returns a message instead of computing anything when no project is active.
		if(gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject == null)
			return "There is no active project in the current scene";

		gtProjectManager.ProjectInstance proj = gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject;
		double targetPerformance = (double)proj.ProjectRole.TargetPerformance;
		double vitality = KwGameManager.Instance.PlayerInfo.Vitality;
		// Remaining seconds are the role's duration minus the seconds since StartTime, computed in
		// unsigned arithmetic.
		uint remainingTime = (uint)proj.ProjectRole.TimeSeconds - (gtHelpers.SecondsSince1970(false) - proj.StartTime);
		double progressPercentage = (double)proj.Progress / proj.ProjectRole.TargetPerformance;
		double timeElapsed = remainingTime / 300.0;
		// Example: target 100, progress 40, vitality 20, TimeSeconds 3600 with 600 s elapsed gives
		// remainingTime 3000, timeElapsed 10 and progressPercentage 0.4. The deficit is then 100 -
		// 40 - (20 + 10) = 30.
		double currentDeficit = targetPerformance - targetPerformance * progressPercentage - (vitality + timeElapsed);
		return "Calculated deficit is " + (int)System.Math.Round(currentDeficit);
	}

	/// <summary>
	/// Prints raw progress over target, e.g. "CurrentProgress is 40/100", or a message when no
	/// project is active.
	/// </summary>
	private string PrintProjectProgress(string commandName, string[] args){
		if(gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject == null)
			return "There is no active project in the current scene";
		gtProjectManager.ProjectInstance proj = gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject;
		return "CurrentProgress is "+proj.Progress+"/"+proj.ProjectRole.TargetPerformance;
	}
}
