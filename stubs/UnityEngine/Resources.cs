// Stands in for the Unity engine (UnityEngine.Resources): reads the Resources/ folder beside the running program
// (UnityEngine.StandIn.Player.ResourcesPath). A path names a file without its extension: .json/.txt/.bytes (and the
// other text kinds) give a TextAsset, .png/.jpg a Texture2D (or a Sprite when one is asked for), .wav/.mp3/.ogg
// a blank AudioClip, and a .prefab file (one component type name a line) a blank prefab carrying those components.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] TextKinds = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		private static readonly string[] ImageKinds = { ".png", ".jpg", ".jpeg" };
		private static readonly string[] AudioKinds = { ".wav", ".mp3", ".ogg" };
		// Loading the same file as the same kind gives the same object, as in Unity.
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Player.ResourcesPath, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
					continue;
				Object asset = LoadFile(file, systemTypeInstance);
				if (asset != null)
					return asset;
			}
			return null;
		}

		// Everything of that kind in the folder and below it.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string dir = Path.Combine(Player.ResourcesPath, path);
			if (Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					T asset = LoadFile(file, typeof(T)) as T;
					if (asset != null)
						found.Add(asset);
				}
			}
			return found.ToArray();
		}

		// Nothing is held that could be let go; done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
		}

		private static Object LoadFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Type kind;
			if (Array.IndexOf(TextKinds, ext) >= 0)
				kind = typeof(TextAsset);
			else if (Array.IndexOf(ImageKinds, ext) >= 0)
				kind = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
			else if (Array.IndexOf(AudioKinds, ext) >= 0)
				kind = typeof(AudioClip);
			else if (ext == ".prefab")
				kind = typeof(GameObject);
			else
				return null;
			if (!type.IsAssignableFrom(kind))
				return null;
			string key = file + "|" + kind.Name;
			lock (s_Loaded)
			{
				Object asset;
				if (s_Loaded.TryGetValue(key, out asset) && asset)
					return asset;
				if (kind == typeof(TextAsset))
					asset = new TextAsset(name, File.ReadAllBytes(file));
				else if (kind == typeof(Texture2D) || kind == typeof(Sprite))
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file));
					tex.name = name;
					asset = kind == typeof(Texture2D) ? (Object)tex : Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				}
				else if (kind == typeof(AudioClip))
					asset = new AudioClip();
				else
					asset = Prefab(file);
				asset.name = name;
				s_Loaded[key] = asset;
				return asset;
			}
		}

		private static GameObject Prefab(string file)
		{
			GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file), true, true);
			go.m_IsPlaceholder = true;
			foreach (string line in File.ReadAllLines(file))
			{
				string typeName = line.Trim();
				if (typeName.Length == 0)
					continue;
				Type t = Player.FindType(typeName);
				if (t == null)
					Debug.LogError("Resources: no component type " + typeName + " for " + file);
				else
					go.AddComponent(t);
			}
			return go;
		}
	}
}
