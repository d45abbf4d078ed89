using System;
using System.IO;
using System.Reflection;
using System.Text;
using Start;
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
			Log = new StringWriter();
			Player.LogOutput = Log;
			Runner.Configure(serverUrl ?? s.BaseUrl, device ?? NewDevice());
			// A launch is a new process: what the game read once from the device's files (its id, PermData) is read again.
			const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
			typeof(pellaNo.Utilities.PermData).GetField("values", statics).SetValue(null, null);
			typeof(pellaNo.Utilities.gtDevice).GetField("deviceGUID", statics).SetValue(null, null);
			// and the services are started again (the Bluetooth manager's object went with the last run's objects).
			typeof(KwServiceManager).GetField("initialized", statics).SetValue(null, false);
			typeof(Sollevik.DeviceCredential).GetField("uiid", statics).SetValue(null, null);
			typeof(KwActionService).GetField("sharedInstance", statics).SetValue(null, null);
			typeof(pellaNo.Manager.gtGameManager).GetField("isFirstTransition", statics).SetValue(null, true);
			// The asset downloader (its asset list, its folder on the device) is made again too.
			typeof(AssetDownloader).GetField("instance", statics).SetValue(null, null);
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
	}
}
