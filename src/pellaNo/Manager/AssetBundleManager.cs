using System.Collections.Generic;
using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// The asset bundles loaded so far (downloaded or local), by their address and version.
	/// LoadFile looks an asset up in them, the last added bundle first, so a newer bundle's asset
	/// takes the place of the one built in; null when no bundle holds it.
	/// </summary>
	public static class AssetBundleManager
	{
		private class SLoadedBundle
		{
			public gtBundleDef definition;
			public AssetBundle bundle;
		}

		private static List<SLoadedBundle> bundles = new List<SLoadedBundle>();

		/// <summary>
		/// A null bundle (a failed download) is not kept.
		/// </summary>
		public static void AddBundle(gtBundleDef definition, AssetBundle bundle)
		{
			if (definition == null || bundle == null)
			{
				return;
			}

			SLoadedBundle loaded = new SLoadedBundle();
			loaded.definition = definition;
			loaded.bundle = bundle;
			bundles.Add(loaded);
		}

		public static bool HasBundle(string url, int version)
		{
			for (int i = 0; i < bundles.Count; ++i)
			{
				if (bundles[i].definition.url == url && bundles[i].definition.version == version)
				{
					return true;
				}
			}

			return false;
		}

		public static T LoadFile<T>(string name) where T : Object
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			for (int i = bundles.Count - 1; i >= 0; --i)
			{
				AssetBundle bundle = bundles[i].bundle;
				if (bundle != null && bundle.Contains(name))
				{
					T asset = bundle.LoadAsset<T>(name);
					if (asset != null)
					{
						return asset;
					}
				}
			}

			return null;
		}

		public static void UnloadAll()
		{
			for (int i = 0; i < bundles.Count; ++i)
			{
				if (bundles[i].bundle != null)
				{
					bundles[i].bundle.Unload(false);
				}
			}

			bundles.Clear();
		}
	}
}
