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
			// The asset downloader (its asset list, its folder on the device) is made again too.
			SetStatic(typeof(AssetDownloader), "instance", null);
			// A new process holds no closet either.
			SetStatic(typeof(PlayerItemManager), "instance", null);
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

		/// <summary>A tap on that handler of the live component, then a few frames.</summary>
		public static void Tap<T>(string method, params object[] args) where T : UnityEngine.Component
		{
			var c = Player.FindComponent(typeof(T).Name);
			Assert.True(c != null, "no live " + typeof(T).Name);
			Player.Call(c, method, args);
			Player.RunFrames(5);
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
		public static void SetStatic(Type type, string name, object value)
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

		/// <summary>A call to the stand-in server as that device (another player), as the game makes it; the answer's content.</summary>
		public static JsonNode Api(string device, string method, string path)
		{
			var req = new HttpRequestMessage(new HttpMethod(method), Server.BaseUrl + "/v1_5_1/" + path);
			req.Headers.Add("x-otherapp-deviceid", device);
			var answer = http.Send(req).EnsureSuccessStatusCode();
			return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result)["content"];
		}

		/// <summary>Registers another player (another device, not the game's) with that name; their record on the server.</summary>
		public static GameServer.User OtherPlayer(string name)
		{
			string device = Guid.NewGuid().ToString("N");
			Api(device, "PUT", "register");
			Api(device, "PUT", "account/user_name?name=" + name);
			return Server.Users.Values.Single(u => u.Device == device);
		}

		// ---- Getting into the game ----

		/// <summary>
		/// A first start on a new device registers the player; then IsNotRegister is cleared and saved, as making the
		/// avatar leaves it, so the next start on that device is a returning player's. Gives the device.
		/// </summary>
		public static string RegisterOnNewDevice(string serverUrl = null)
		{
			string device = NewDevice();
			Assert.True(Start(device, serverUrl), Log.ToString());
			PlayerPrefs.SetInt("IsNotRegister", 0);
			PlayerPrefs.Save();
			return device;
		}

		/// <summary>A returning player starts the game again on that device and arrives at the last place, the tutorial room.</summary>
		public static void StartInTheTutorialRoom(string device, string serverUrl = null)
		{
			Assert.True(Start(device, serverUrl), Log.ToString());
			Arrived("TutMyRoom");
		}

		/// <summary>
		/// A player who registered and made an avatar before starts the game again on a new device's second start and
		/// arrives in the tutorial room; setup changes the player's server state before that start. Gives the player's
		/// record on the server.
		/// </summary>
		public static GameServer.User ReturningPlayer(Action<GameServer.User> setup = null)
		{
			string device = RegisterOnNewDevice();
			var user = PlayerOnServer();
			if (setup != null) setup(user);
			StartInTheTutorialRoom(device);
			return user;
		}

		/// <summary>
		/// A new player on that device (a new one by default) taps the title, sits through the curtain intro and opens
		/// the character maker from the top scene.
		/// </summary>
		public static TopSceneCharacterMakerController OpenCharacterMaker(string device = null)
		{
			Assert.True(Start(device));
			Tap<KwProjectLoadScene>("OnTapScreen");
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "TopScene", 300));
			// The intro waits 2.3 s, then the curtain closes and opens (a second each).
			Player.RunFrames(150);
			Tap<TopSceneController>("OnClickShowChangeCloth");
			Player.RunFrames(80);
			return Find<TopSceneCharacterMakerController>();
		}

		/// <summary>The player starts the game from the character maker with the avatar as it is and reaches the first room.</summary>
		public static void StartGameFromTheMaker()
		{
			Tap<TopSceneCharacterMakerController>("OnClickButtonStartGame");
			Assert.True(Player.RunUntil(() => Application.loadedLevelName != "TopScene", 600));
			Player.RunFrames(60);
		}

		// ---- Moving about and talking ----

		/// <summary>Waits until the player is in that scene and it is the current location, then a second more.</summary>
		public static void Arrived(string scene)
		{
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == scene && gtGameManager.currentLocation != null
				&& gtGameManager.currentLocation.SceneName == scene, 600), "did not arrive at " + scene + " (in " + Application.loadedLevelName + ")");
			Player.RunFrames(60);
		}

		/// <summary>A tap on the button of a walkway in the scene, and the arrival in the scene it leads to.</summary>
		public static void Walk(string entrance, string scene)
		{
			Player.Call(GameObject.Find(entrance).GetComponentInChildren<pellaNo.UI.gtButton>(), "OnClick");
			Arrived(scene);
		}

		/// <summary>Taps the chat bubble page by page until the option shows, then taps the option.</summary>
		public static void Say(KwChatUIObject bubble, string option)
		{
			Func<KwChatOptionUIObject> find = () => bubble.GetComponentsInChildren<KwChatOptionUIObject>().FirstOrDefault(o => o.optionText.text.text == option);
			for (int i = 0; i < 5 && find() == null; i++)
			{
				Player.Call(bubble, "OnClick");
				Player.RunFrames(30);
			}
			Player.Call(find(), "OnClick");
			Player.RunFrames(60);
		}

		/// <summary>The quest clear popup's show clip ends (its event: OnCompleteShow), then the player taps OK.</summary>
		public static void CloseQuestClearPopup()
		{
			Player.RunFrames(60);
			Tap<QuestClearPopupController>("OnClickOK");
			Player.RunFrames(60);
		}

		/// <summary>Every reward pickup lying in the scene is picked up, then frames for the rewards to land.</summary>
		public static void PickUpRewards(int frames = 60)
		{
			foreach (var pickup in Player.FindComponents("ExampleRewardObject"))
				Player.Call(pickup, "Trigger");
			Player.RunFrames(frames);
		}

		/// <summary>A tap on the HUD's dressing-room button and the arrival in the dressing room.</summary>
		public static void OpenDressingRoom()
		{
			Tap<HudController>("OnClickCustomizationButton");
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "customizeScreen", 300));
			Player.RunFrames(60);
		}
	}
}
