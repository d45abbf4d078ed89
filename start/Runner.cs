// The start's player part, shared by Program and the tests: settings, the first scene, frames, typed commands
// and the screen (the active texts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start
{
	public static class Runner
	{
		/// <summary>Points the game at the server (a setting the game reads) and the player's files at dataDir.</summary>
		public static void Configure(string serverUrl, string dataDir)
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl.TrimEnd('/') + "/");
			Environment.SetEnvironmentVariable("GAME_IMAGE_SERVER_URL", serverUrl.TrimEnd('/') + "/assets");
			// The platform's refund service (RefundCanvasController) and its page.
			Environment.SetEnvironmentVariable("GAME_REFUND_API_URL", serverUrl.TrimEnd('/') + "/sollevik/refund");
			Environment.SetEnvironmentVariable("GAME_REFUND_PAGE_URL", serverUrl.TrimEnd('/') + "/sollevik/refund");
			Player.PersistentDataPath = Path.Combine(dataDir, "persistent");
			Player.TemporaryCachePath = Path.Combine(dataDir, "cache");
			Directory.CreateDirectory(Player.PersistentDataPath);
			Directory.CreateDirectory(Player.TemporaryCachePath);
			// The platform SDK's setting (Resources/sollevik-web) names the server's port: a copy of Resources
			// points it at this server.
			string resources = Path.Combine(dataDir, "Resources");
			Directory.CreateDirectory(resources);
			string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(resources, Path.GetRelativePath(shipped, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy, true);
			}
			File.WriteAllText(Path.Combine(resources, "sollevik-web.json"), "{\"Url\": \"" + serverUrl.TrimEnd('/') + "/sollevik\"}");
			Player.ResourcesPath = resources;
		}

		/// <summary>Registers the scene table and loads the first scene, as the player does on launch.</summary>
		public static void Boot()
		{
			Player.Reset();
			SceneTable.Register();
			Player.LoadScene("loadscene");
		}

		/// <summary>Runs frames until the start-up routine has finished (or stopped on a dialog), at most maxFrames.</summary>
		public static bool RunStartUp(int maxFrames)
		{
			bool done = Player.RunUntil(() =>
			{
				var init = Player.FindComponent("AppInitializer") as AppInitializer;
				return init == null || init.IsComplete;
			}, maxFrames);
			Player.RunFrames(30);
			return done;
		}

		/// <summary>One typed command; false on quit.</summary>
		public static bool Command(string line, TextWriter output)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			switch (words[0])
			{
				case "quit":
					return false;
				case "frames":
					Player.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
					return true;
				case "screen":
					output.WriteLine(Screen());
					return true;
				case "tap":
					Tap(words[1], words.Skip(2).ToArray(), output);
					Player.RunFrames(1);
					return true;
				default:
					output.WriteLine("[start] unknown command: " + words[0] + " (tap <Component>.<Method> [args] | frames N | screen | quit)");
					return true;
			}
		}

		/// <summary>A tap on a button bound to that handler of a live component.</summary>
		public static void Tap(string target, string[] args, TextWriter output)
		{
			int dot = target.LastIndexOf('.');
			if (dot < 0)
			{
				output.WriteLine("[start] tap needs <Component>.<Method>");
				return;
			}
			var component = Player.FindComponent(target.Substring(0, dot));
			if (component == null)
			{
				output.WriteLine("[start] no live " + target.Substring(0, dot));
				return;
			}
			try
			{
				Player.Call(component, target.Substring(dot + 1), args);
			}
			catch (MissingMethodException)
			{
				output.WriteLine("[start] " + target.Substring(0, dot) + " has no " + target.Substring(dot + 1) + " taking " + args.Length + " argument(s)");
			}
		}

		/// <summary>The texts on active objects, each with the path of its object: how the screen is looked at here.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder("[screen] " + Application.loadedLevelName + "\n");
			foreach (Text t in Player.FindComponents("Text").OfType<Text>())
			{
				if (string.IsNullOrEmpty(t.text)) continue;
				sb.Append("  ").Append(PathOf(t.transform)).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
			}
			return sb.ToString().TrimEnd('\n');
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
