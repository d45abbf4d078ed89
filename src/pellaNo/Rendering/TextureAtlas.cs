using System.Collections.Generic;
using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// An in-game atlas: the register of the sprites stored in it, shared by the scenes that use
	/// them, and the material the scenes draw it with. A sprite stored again (same image hash and
	/// name) gives back the entry already held. The pixels handed in are not packed anywhere,
	/// since nothing is drawn.
	/// </summary>
	public class TextureAtlas
	{
		public Material atlasMaterial;

		private readonly List<StoredSprite> storedSprites = new List<StoredSprite>();

		public TextureAtlas(TextureAtlasInfo info)
		{
			atlasMaterial = new Material();
			atlasMaterial.name = info.atlasName;
		}

		/// <summary>
		/// Stores the sprite and returns the stored entry, which is an earlier one when the same
		/// sprite is already held. imageData holds the pixels of each part of the sprite.
		/// </summary>
		public StoredSprite StoreNewSprite(StoredSprite sprite, byte[][] imageData)
		{
			StoredSprite existing = FindStoredSprite(sprite);
			if (existing != null)
			{
				return existing;
			}

			storedSprites.Add(sprite);
			return sprite;
		}

		public void RemoveStoredSpriteFromAtlas(StoredSprite sprite)
		{
			storedSprites.Remove(sprite);
		}

		/// <summary>
		/// Empties the atlas, except for the sprites that persist through a clear.
		/// </summary>
		public void ClearAtlas()
		{
			for (int i = storedSprites.Count - 1; i >= 0; --i)
			{
				if (!storedSprites[i].persistThroughClear)
				{
					storedSprites.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// The first stored sprite part with the name, or null.
		/// </summary>
		public SSpriteInfo GetSpriteByName(string spriteName)
		{
			for (int i = 0; i < storedSprites.Count; ++i)
			{
				SSpriteInfo[] parts = storedSprites[i].sprites;
				for (int j = 0; j < parts.Length; ++j)
				{
					if (parts[j] != null && parts[j].name == spriteName)
					{
						return parts[j];
					}
				}
			}

			return null;
		}

		private StoredSprite FindStoredSprite(StoredSprite sprite)
		{
			for (int i = 0; i < storedSprites.Count; ++i)
			{
				StoredSprite stored = storedSprites[i];
				if (stored.spriteType != sprite.spriteType || stored.sprites.Length != sprite.sprites.Length)
				{
					continue;
				}

				bool same = true;
				for (int j = 0; j < stored.sprites.Length && same; ++j)
				{
					SSpriteInfo a = stored.sprites[j];
					SSpriteInfo b = sprite.sprites[j];
					same = a != null && b != null && a.hashVal == b.hashVal && a.name == b.name;
				}

				if (same)
				{
					return stored;
				}
			}

			return null;
		}
	}
}
