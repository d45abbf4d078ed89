// Stands in for the Unity engine (UnityEngine.PlayerPrefs): keys kept in memory and written by Save (and on quit)
// to PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps int and string keys in two dictionaries behind one lock, read lazily from the JSON
	/// file through Prefs; setting a key of either kind drops it from the other, and only Save
	/// writes the file.
	/// </summary>
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
		}

		private static readonly object s_Lock = new object();
		private static Store s_Store;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		// Read from the file on first use.
		private static Store Prefs
		{
			get
			{
				if (s_Store == null)
				{
					string path = FilePath;
					s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return s_Store;
			}
		}

		// Forgets what is in memory, so the next use reads the file again (the stand-in's reset).
		internal static void Unload()
		{
			lock (s_Lock)
				s_Store = null;
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				Prefs.Strings.Remove(key);
				Prefs.Ints[key] = value;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock)
			{
				int value;
				return Prefs.Ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				Prefs.Ints.Remove(key);
				Prefs.Strings[key] = value;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock)
			{
				string value;
				return Prefs.Strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
				return Prefs.Strings.ContainsKey(key) || Prefs.Ints.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				Prefs.Strings.Remove(key);
				Prefs.Ints.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Prefs.Strings.Clear();
				Prefs.Ints.Clear();
			}
		}

		public static void Save()
		{
			lock (s_Lock)
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}
}
