using System;
using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// A MonoBehaviour kept as the one static instance of T, on a game object of its own that
	/// survives scene loads. Create makes it, Instance makes it on first use, Exists asks without
	/// making it, and Destroy runs Cleanup and removes it. PostLoad runs Init once the game's data
	/// has been loaded.
	/// </summary>
	public class gtSingleton<T> : MonoBehaviour where T : gtSingleton<T>
	{
		private static T singleton;

		public static T Instance
		{
			get
			{
				if (singleton == null)
				{
					Create();
				}

				return singleton;
			}
		}

		public static T instance
		{
			get { return Instance; }
		}

		public static bool Exists()
		{
			return singleton != null;
		}

		/// <summary>
		/// Makes the instance if there is none; an existing instance is kept.
		/// </summary>
		public static void Create()
		{
			if (singleton != null)
			{
				return;
			}

			GameObject singletonObject = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(singletonObject);
			singleton = singletonObject.AddComponent<T>();
		}

		/// <summary>
		/// Runs Init on the instance, after the data it links to has been loaded.
		/// </summary>
		public static void PostLoad()
		{
			Instance.Init();
		}

		public static void Destroy()
		{
			if (singleton == null)
			{
				return;
			}

			T oldSingleton = singleton;
			singleton = null;
			oldSingleton.Cleanup();
			UnityEngine.Object.Destroy(oldSingleton.gameObject);
		}

		protected virtual void Init()
		{
		}

		protected virtual void Cleanup()
		{
		}
	}
}
