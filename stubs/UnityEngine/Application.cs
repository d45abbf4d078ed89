// Stands in for the Unity engine (UnityEngine.Application): scene loads go through the stand-in frame loop
// (UnityEngine.StandIn.Player, which holds the scene table); paths and identity come from its settings.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		// The scene last loaded whole (an additive load leaves it as it is).
		public static string loadedLevelName { get { return Player.LoadedLevelName; } }

		public static RuntimePlatform platform { get { return Player.Platform; } }

		public static bool isPlaying { get { return true; } }

		public static string dataPath { get { return Player.DataPath; } }

		public static string persistentDataPath { get { return Folder(Player.PersistentDataPath); } }

		public static string temporaryCachePath { get { return Folder(Player.TemporaryCachePath); } }

		public static string productName { get { return Player.ProductName; } }

		public static string version { get { return Player.Version; } }

		public static string bundleIdentifier { get { return Player.BundleIdentifier; } }

		public static int targetFrameRate { get; set; } = -1;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		// At the end of the frame: first every object that DontDestroyOnLoad does not keep is destroyed.
		public static void LoadLevel(string name)
		{
			Player.RequestLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Player.RequestLoad(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Player.RequestLoad(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Player.RequestLoad(levelName, true);
		}

		// Sends OnApplicationQuit at the end of the frame; the frame loop then stops.
		public static void Quit()
		{
			Player.QuitRequested = true;
		}

		// No browser here: the address is logged and kept in Player.OpenedUrls.
		public static void OpenURL(string url)
		{
			Player.OpenedUrls.Add(url);
			Player.WriteLog("OpenURL", url);
		}

		private static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
