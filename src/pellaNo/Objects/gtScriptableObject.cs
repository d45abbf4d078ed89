using System;
using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// A ScriptableObject kept as the one static instance of T. Create loads the asset named by
	/// GetAssetName from the resources, or makes a blank instance when there is no such asset, and
	/// then calls OnCreate. Destroy calls OnDestroy and drops the instance.
	/// </summary>
	public class gtScriptableObject<T> : ScriptableObject where T : gtScriptableObject<T>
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

		public static void Create()
		{
			if (singleton != null)
			{
				return;
			}

			T created = ScriptableObject.CreateInstance<T>();
			string assetName = created.GetAssetName();
			T asset = string.IsNullOrEmpty(assetName) ? null : Resources.Load<T>(assetName);

			singleton = asset != null ? asset : created;
			singleton.OnCreate();
		}

		public static void Destroy()
		{
			if (singleton == null)
			{
				return;
			}

			T oldSingleton = singleton;
			singleton = null;
			oldSingleton.OnDestroy();
		}

		/// <summary>
		/// The name of the asset in the resources that holds the settings; by default the type name.
		/// </summary>
		protected virtual string GetAssetName()
		{
			return typeof(T).Name;
		}

		protected virtual void OnCreate()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}
}
