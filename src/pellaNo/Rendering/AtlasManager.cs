using System.Collections.Generic;

namespace pellaNo.Rendering
{
	/// <summary>
	/// The game's texture atlases by name, made from the game manager's atlas list.
	/// </summary>
	public static class AtlasManager
	{
		/// <summary>
		/// The pixel format an exported scene's atlas was written in, as stored in the files.
		/// </summary>
		public enum blPixelFormat
		{
		}

		private static Dictionary<string, TextureAtlas> atlases = new Dictionary<string, TextureAtlas>();

		/// <summary>
		/// Makes an atlas for each entry not made yet.
		/// </summary>
		public static void Initialize(TextureAtlasInfo[] atlasInfos)
		{
			if (atlasInfos == null)
			{
				return;
			}

			for (int i = 0; i < atlasInfos.Length; ++i)
			{
				if (atlasInfos[i] == null || string.IsNullOrEmpty(atlasInfos[i].atlasName) || atlases.ContainsKey(atlasInfos[i].atlasName))
				{
					continue;
				}

				atlases[atlasInfos[i].atlasName] = new TextureAtlas(atlasInfos[i]);
			}
		}

		public static void Cleanup()
		{
			foreach (TextureAtlas atlas in atlases.Values)
			{
				atlas.ClearAtlas();
			}
			atlases.Clear();
		}

		/// <summary>
		/// The atlas with the name, or null when there is none.
		/// </summary>
		public static TextureAtlas GetAtlasByName(string atlasName)
		{
			TextureAtlas atlas;
			if (atlasName != null && atlases.TryGetValue(atlasName, out atlas))
			{
				return atlas;
			}

			return null;
		}

		/// <summary>
		/// Stores the sprites of a loaded batch file in the atlas the loader was made for, each with
		/// its place in the batch.
		/// </summary>
		public static void LoadBLB2IntoAtlas(Batch2DLoader loader)
		{
			if (loader.atlas == null)
			{
				return;
			}

			for (int i = 0; i < loader.entries.Count; ++i)
			{
				blBatch2DSpriteEntry entry = loader.entries[i];
				StoredSprite stored = new StoredSprite(entry.sprite, new blBatch2DSpriteEntry[] { entry });
				loader.atlas.StoreNewSprite(stored, null);
			}
		}
	}
}
