using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using pellaNo.Manager;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The engine stand-in is one static player loop: the tests that drive it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Runs the game as the start does: one stand-in server for the whole test run, a fresh device (data folder)
	/// per game unless a test starts the same one again, the game's log kept for the test to read.
	/// </summary>
	public static class GameHarness
	{
		static GameServer.Server server;
		public static StringWriter Log = new StringWriter();

		public static GameServer.Server Server
		{
			get
			{
				if (server == null)
				{
					server = new GameServer.Server(0);
					server.Start();
				}
				return server;
			}
		}

		public static string NewDevice()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Starts the game on that device against the given server (the stand-in by default) and runs the start-up.</summary>
		public static bool Start(string device = null, string serverUrl = null, int maxFrames = 3000, bool keepServerState = false)
		{
			var s = Server;
			if (!keepServerState) s.ErrorCodeForAll = 0;
			// The last launch's objects go first, their log with them.
			Player.LogOutput = TextWriter.Null;
			Player.Reset();
			Log = new StringWriter();
			Player.LogOutput = Log;
			Runner.Configure(serverUrl ?? s.BaseUrl, device ?? NewDevice());
			// A launch is a new process: what the game read once from the device's files (its id, PermData) is read again.
			SetStatic(typeof(pellaNo.Utilities.PermData), "values", null);
			SetStatic(typeof(pellaNo.Utilities.gtDevice), "deviceGUID", null);
			// and the services are started again (the Bluetooth manager's object went with the last run's objects).
			SetStatic(typeof(KwServiceManager), "initialized", false);
			SetStatic(typeof(Sollevik.DeviceCredential), "uiid", null);
			SetStatic(typeof(KwActionService), "sharedInstance", null);
			SetStatic(typeof(pellaNo.Manager.gtGameManager), "isFirstTransition", true);
			// Its clock is the wall clock again at the start (the frames run its real time ahead).
			SetStatic(typeof(pellaNo.gtHelpers), "s_StartUpTime", double.NaN);
			// The asset downloader (its asset list, its folder on the device) is made again too.
			SetStatic(typeof(AssetDownloader), "instance", null);
			// A new process holds no closet either, and no event manager (made once a process, polling that game).
			SetStatic(typeof(PlayerItemManager), "instance", null);
			SetStatic(typeof(GameEventManager), "instance", null);
			SetStatic(typeof(GameEventManager), "nowEventImproveManager", null);
			Runner.Boot();
			try
			{
				return Runner.RunStartUp(maxFrames);
			}
			finally
			{
				s.ErrorCodeForAll = 0;
			}
		}

		public static T Find<T>() where T : UnityEngine.Component
		{
			return (T)Player.FindComponent(typeof(T).Name);
		}

		public static string Screen()
		{
			return Runner.Screen();
		}

		// ---- Typed commands, as the player types them into the start (README) ----

		/// <summary>
		/// The typed command lines, one after another, as the start reads them; what the start printed. A command
		/// that the start refused (a tap that found no live handler, a typing with no field) fails the test.
		/// </summary>
		public static string Play(params string[] lines)
		{
			var output = new StringWriter();
			foreach (string line in lines)
			{
				int before = output.GetStringBuilder().Length;
				Runner.Command(line, output);
				string said = output.ToString().Substring(before);
				Assert.False(said.StartsWith("[start] ") && !said.StartsWith("[start] tapped"), line + "\n" + said);
			}
			return output.ToString();
		}

		/// <summary>From the title of a new device's first start: the intro, the first-avatar maker, the first room.</summary>
		public static readonly string[] ToTheFirstRoom =
		{
			"tap KwProjectLoadScene.OnTapScreen", "frames 250",
			"tap TopSceneController.OnClickShowChangeCloth", "frames 80",
			"tap TopSceneCharacterMakerController.OnClickButtonStartGame", "frames 400",
		};

		/// <summary>The welcome chat in the first room, answered by tapping its own bubble and first option.</summary>
		public static readonly string[] WelcomeChat =
		{
			"tap npc01/chat_window_canvas/chatPrefab(Clone) KwChatUIObject.OnClick", "frames 30",
			"tap npc01/chat_window_canvas/chatPrefab(Clone)/optionsButtonContainer/chatOptionBtnPrefab(Clone) KwChatOptionUIObject.OnClick",
			"frames 90",
		};

		/// <summary>The walkways of the first places: to My Room, to the cafe.</summary>
		public static readonly string[] ToMyRoom = { "tap toRoom/navButton/button_canvas/button(Clone) gtButton.OnClick", "frames 400" };
		public static readonly string[] ToTheCafe = { "tap toCafe/navButton/button_canvas/button(Clone) gtButton.OnClick", "frames 400" };

		/// <summary>A quest's clear popup, once shown, closed by its OK.</summary>
		public static readonly string[] ClearPopupOK = { "frames 60", "tap QuestClearPopupController.OnClickOK", "frames 60" };

		/// <summary>Every reward pickup lying in the scene tapped (last first, as each tap takes one away), then frames for them to land.</summary>
		public static void PickUp(int frames = 400)
		{
			foreach (string path in Player.FindComponents("ExampleRewardObject").Select(c => Player.PathOf(c.transform)).Reverse().ToList())
				Play("tap " + path + " ExampleRewardObject.Trigger");
			Play("frames " + frames);
		}

		/// <summary>
		/// After the welcome chat, the tutorial's quests to the end (tutorial_end): the walk to My Room, a Striped Shirt
		/// bought in the shop, the tutorial gacha draw; each clear popup closed, then the photo studio's guide. The draw
		/// is let end before the gacha's popup is closed: closed over the draw, its rewards throw (no main camera in
		/// ExampleRewardManager).
		/// </summary>
		public static readonly string[] TheTutorial =
		{
			"tap toRoom/navButton/button_canvas/button(Clone) gtButton.OnClick", "frames 300",
			"tap QuestClearPopupController.OnClickOK", "frames 60",
			"tap HudController.OnClickShopButton", "frames 120",
			"tap ShopScreenController.OnClickCategoryTab tops", "frames 30",
			"tap ShopContentButtonController.OnClickAction", "frames 30",
			"tap ShopContentButtonController.OnClickBuy", "frames 30",
			"tap ShopConfirmMessage.OnClickYes", "frames 60",
			"tap HudController/yesNoModalDialog ModalDialogController.OnClickCancelButton", "frames 30",
			"tap shopScene/shopScreen/itemCategory ItemCategoryController.OnClickCloseButton", "frames 200",
			"tap QuestClearPopupController.OnClickOK", "frames 60",
			"tap HudController/bottomHudController BottomHudController.OnClickGachaButton", "frames 30",
			"tap GachaContentsController.OnClickGachaButton", "frames 400",
			"tap QuestClearPopupController.OnClickOK", "frames 60",
			"tap DirectiveTutorialDialogController.OnClickCloseButton", "frames 30",
		};

		/// <summary>
		/// A new player, by typed commands only: a first start on a new device, the title, the first avatar, the first
		/// room and its welcome chat, after which the HUD's bars show. Gives the device.
		/// </summary>
		public static string NewPlayer()
		{
			string device = NewDevice();
			Assert.True(Start(device), Log.ToString());
			Play(ToTheFirstRoom);
			Play(WelcomeChat);
			return device;
		}

		// ---- Reflection: fields the tests read or reset ----

		/// <summary>The value of that instance field (of any access, declared on the object's type or a base type); null if there is none.</summary>
		public static object Field(object target, string name)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
			}
			return null;
		}

		/// <summary>The value of that instance field, as T.</summary>
		public static T Field<T>(object target, string name)
		{
			return (T)Field(target, name);
		}

		/// <summary>Sets that non-public static field, as a new launch of the game would find it.</summary>
		static void SetStatic(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}

		// ---- The stand-in server ----

		/// <summary>The running player's record on the stand-in server.</summary>
		public static GameServer.User PlayerOnServer()
		{
			return Server.Users.Values.Single(u => u.Uid == KwGameManager.Instance.PlayerInfo.UId);
		}

		/// <summary>Runs the step while the stand-in server answers every call with a server error (500), then lets it answer again.</summary>
		public static void WhileServerFails(Action step)
		{
			Server.ErrorCodeForAll = 500;
			try
			{
				step();
			}
			finally
			{
				Server.ErrorCodeForAll = 0;
			}
		}

		static readonly HttpClient http = new HttpClient();

		/// <summary>
		/// A call to the stand-in server (the shared one unless another is given) as that device (another player), as
		/// the game makes it; the answer's content.
		/// </summary>
		public static JsonNode Api(string device, string method, string path, GameServer.Server on = null)
		{
			var req = new HttpRequestMessage(new HttpMethod(method), (on ?? Server).BaseUrl + "/v1_5_1/" + path);
			req.Headers.Add("x-otherapp-deviceid", device);
			var answer = http.Send(req).EnsureSuccessStatusCode();
			return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result)["content"];
		}

		/// <summary>
		/// Registers another player (another device, not the game's) with that name on the stand-in server (the shared
		/// one unless another is given); their record on the server.
		/// </summary>
		public static GameServer.User OtherPlayer(string name, GameServer.Server on = null)
		{
			string device = Guid.NewGuid().ToString("N");
			Api(device, "PUT", "register", on);
			Api(device, "PUT", "account/user_name?name=" + name, on);
			return (on ?? Server).Users[device];
		}
	}
}
