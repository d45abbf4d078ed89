// The start's player part, shared by Program and the tests: settings, the first scene, frames, typed commands
// and the screen (the active texts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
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

		const string Usage = "tap [<object path>] <Component>.<Method> [args] | type <object path> <text> | pause | resume | hold <keys> | touches N | frames N | screen | link <text> | quit";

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
					Tap(words.Skip(1).ToArray(), output);
					Player.RunFrames(1);
					return true;
				case "link":
					Link(line.Trim().Substring(4).Trim(), output);
					Player.RunFrames(1);
					return true;
				case "type":
					Type(words.Skip(1).ToArray(), line.Trim().Substring(4).TrimStart(), output);
					Player.RunFrames(1);
					return true;
				case "pause":
				case "resume":
					Player.Pause(words[0] == "pause");
					if (words[0] == "resume") Player.RunFrames(1);
					return true;
				case "hold":
					var keys = new List<KeyCode>();
					foreach (string name in words.Skip(1))
					{
						KeyCode key;
						if (Enum.TryParse(name, true, out key)) keys.Add(key);
						else output.WriteLine("[start] no key " + name);
					}
					DeviceInput.HoldKeysForFrame(keys.ToArray());
					Player.RunFrames(1);
					return true;
				case "touches":
					DeviceInput.TouchForFrame(words.Length > 1 ? int.Parse(words[1]) : 1);
					Player.RunFrames(1);
					return true;
				default:
					output.WriteLine("[start] unknown command: " + words[0] + " (" + Usage + ")");
					return true;
			}
		}

		/// <summary>
		/// A tap on a button bound to that handler of a live component: the one on the object at that path (or the
		/// nearest above it), or without a path the single live one of that type.
		/// </summary>
		public static void Tap(string[] words, TextWriter output)
		{
			// The handler is the first word naming a component type and a method; the words before it are the path.
			int at = Array.FindIndex(words, w => w.LastIndexOf('.') > 0 && IsComponentType(w.Substring(0, w.LastIndexOf('.'))));
			if (at < 0)
			{
				output.WriteLine("[start] tap needs [<object path>] <Component>.<Method> [args]");
				return;
			}
			string type = words[at].Substring(0, words[at].LastIndexOf('.')), method = words[at].Substring(type.Length + 1);
			string[] args = words.Skip(at + 1).ToArray();
			Component component;
			if (at > 0)
			{
				string path = string.Join(" ", words.Take(at));
				var go = Player.FindByPath(path);
				// the component above it, or else below it (a button that opens a hidden menu of its parent)
				component = go == null ? null : Player.FindNear(go, Player.FindType(type), true);
				if (component == null)
				{
					output.WriteLine("[start] no " + type + " on an active object at " + path);
					return;
				}
			}
			else
			{
				var live = Player.FindComponents(type);
				if (live.Length != 1)
				{
					output.WriteLine("[start] " + (live.Length == 0 ? "no live " + type : live.Length + " live " + type + ", tap one by its path:"));
					foreach (var c in live) output.WriteLine("  " + Player.PathOf(c.transform));
					return;
				}
				component = live[0];
			}
			string where = Player.PathOf(component.transform);
			// A player can't press a button that is switched off or not interactable (the one on the object, or the
			// nearest above): an open chat switches the walkways' buttons off.
			var button = (Selectable)Player.FindAbove(component.gameObject, typeof(Selectable));
			if (button != null && (!button.enabled || !button.interactable))
			{
				output.WriteLine("[start] " + Player.PathOf(button.transform) + " can't be pressed: its " + button.GetType().Name + " is " + (button.enabled ? "not interactable" : "switched off"));
				return;
			}
			try
			{
				Player.Call(component, method, args);
				output.WriteLine("[start] tapped " + where + " " + type + "." + method);
			}
			catch (MissingMethodException)
			{
				output.WriteLine("[start] " + type + " has no " + method + " taking " + args.Length + " argument(s)");
			}
			catch (ArgumentException e)
			{
				output.WriteLine("[start] " + type + "." + method + ": " + e.Message);
			}
		}

		static bool IsComponentType(string name)
		{
			var t = Player.FindType(name);
			return t != null && typeof(Component).IsAssignableFrom(t);
		}

		/// <summary>Types the text (spaces kept) into the input field at that path (or the one above or below it).</summary>
		public static void Type(string[] words, string rest, TextWriter output)
		{
			// The path is the shortest run of words naming an active object; the rest of the line is the text.
			for (int n = 1; n <= words.Length; n++)
			{
				string path = string.Join(" ", words.Take(n));
				var go = Player.FindByPath(path);
				if (go == null) continue;
				var field = (InputField)Player.FindNear(go, typeof(InputField), false);
				if (field == null)
				{
					output.WriteLine("[start] no input field at " + path);
					return;
				}
				string text = rest;
				for (int i = 0; i < n; i++) text = text.TrimStart(' ').Substring(words[i].Length);
				DeviceInput.Type(field, text.Length > 0 ? text.Substring(1) : text);
				return;
			}
			output.WriteLine("[start] type needs <object path> <text>: no active object at the start of " + rest);
		}

		/// <summary>The texts on active objects, each with the path of its object: how the screen is looked at here.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder("[screen] " + Application.loadedLevelName + "\n");
			foreach (Text t in Player.FindComponents("Text").OfType<Text>())
			{
				if (string.IsNullOrEmpty(t.text)) continue;
				sb.Append("  ").Append(Player.PathOf(t.transform)).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
			}
			foreach (UniWebView v in OpenWebViews())
			{
				sb.Append("  ").Append(Player.PathOf(v.transform)).Append(": [web view] ").Append(v.url).Append('\n');
				foreach (var link in Links(v)) sb.Append("    link ").Append(link.Key).Append(": ").Append(link.Value).Append('\n');
			}
			return sb.ToString().TrimEnd('\n');
		}

		/// <summary>
		/// A tap on the link of that text in an open web view: a "uniwebview://" link is the page's message to the
		/// game (OnReceivedMessage), another loads its URL in that view.
		/// </summary>
		public static void Link(string text, TextWriter output)
		{
			foreach (UniWebView v in OpenWebViews())
				foreach (var link in Links(v).Where(l => l.Key == text))
				{
					output.WriteLine("[start] tapped the link " + text + " in " + Player.PathOf(v.transform) + ": " + link.Value);
					if (link.Value.StartsWith("uniwebview://")) v.ReceivedMessage(link.Value);
					else
					{
						v.url = new Uri(new Uri(v.url), link.Value).ToString();
						v.Load();
					}
					return;
				}
			output.WriteLine("[start] no link " + text + " in an open web view");
		}

		/// <summary>The web views on active objects that show a loaded page.</summary>
		static IEnumerable<UniWebView> OpenWebViews()
		{
			return Player.FindComponents("UniWebView").OfType<UniWebView>().Where(v => v.shown);
		}

		/// <summary>The links (text, href) of the view's page.</summary>
		static IEnumerable<KeyValuePair<string, string>> Links(UniWebView v)
		{
			foreach (Match m in Regex.Matches(v.page, "<a\\b[^>]*\\bhref=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
				yield return new KeyValuePair<string, string>(WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]*>", "")).Trim(), WebUtility.HtmlDecode(m.Groups[1].Value));
		}
	}
}
