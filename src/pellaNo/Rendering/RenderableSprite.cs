using UnityEngine;
using pellaNo.Manager;
using pellaNo.Objects;

namespace pellaNo.Rendering
{
	/// <summary>
	/// A scene object showing one sprite from an atlas, or a sprite in three or nine parts. Create
	/// picks the parts by name from the atlas; each part is a LocalSprite, which keeps the
	/// sprite, its tint and its visibility.
	/// </summary>
	public class RenderableSprite : gtSceneObject
	{
		public enum SpriteTypes
		{
			SINGLE,
			THREE_PATCH,
			NINE_PATCH,
		}

		[SerializeField]
		private SpriteTypes spriteType = SpriteTypes.SINGLE;

		private LocalSprite[] sprites = new LocalSprite[0];
		private TextureAtlas spriteAtlas;
		private StoredSprite storedSprite;

		public SpriteTypes SpriteType
		{
			get { return spriteType; }
			set { spriteType = value; }
		}

		public LocalSprite[] Sprites
		{
			get { return sprites; }
		}

		/// <summary>
		/// Makes the sprite from the named parts (1, 3 or 9 by SpriteType) found in the atlas; a
		/// null atlas means the game manager's first atlas. A part not in the atlas stays empty and
		/// is logged. The object is scaled by scale and mirrored on x by flipX, and made a HUD
		/// element when isHudElement is set.
		/// </summary>
		public void Create(string[] spriteNames, bool isHudElement, float scale, TextureAtlas atlas, bool flipX)
		{
			if (atlas == null && gtGameManager.instance != null && gtGameManager.instance.textureAtlases != null && gtGameManager.instance.textureAtlases.Length > 0)
			{
				atlas = AtlasManager.GetAtlasByName(gtGameManager.instance.textureAtlases[0].atlasName);
			}

			LocalSprite[] newSprites = new LocalSprite[GetPartCount(spriteType)];
			for (int i = 0; i < newSprites.Length; ++i)
			{
				string spriteName = spriteNames != null && i < spriteNames.Length ? spriteNames[i] : string.Empty;
				SSpriteInfo info = atlas != null ? atlas.GetSpriteByName(spriteName) : null;
				if (info == null)
				{
					gtLogger.LogWarning("rendering", "Sprite \"{0}\" is not in the atlas", spriteName);
				}
				newSprites[i] = new LocalSprite(info, spriteName);
			}

			SetSprites(newSprites, atlas);

			transform.localScale = new Vector3(flipX ? -scale : scale, scale, 1.0f);
			if (isHudElement)
			{
				IsHudElement = true;
			}
		}

		/// <summary>
		/// Attaches to the parent as every scene object does; keepOriginalScale keeps the scale the
		/// sprite had before.
		/// </summary>
		public void AttachToParent(Transform parent, bool useParentSortLayer, int sortOrderOffset, bool useParentObjectLayer, bool keepOriginalScale)
		{
			Vector3 originalScale = transform.localScale;
			base.AttachToParent(parent, useParentSortLayer, sortOrderOffset, useParentObjectLayer);

			if (keepOriginalScale)
			{
				transform.localScale = originalScale;
			}
		}

		/// <summary>
		/// Takes the parts, sets the bounds around them and, when all were found, keeps them stored
		/// in the atlas while the sprite lives.
		/// </summary>
		internal void SetSprites(LocalSprite[] newSprites, TextureAtlas atlas)
		{
			ReleaseStoredSprite();

			sprites = newSprites;
			spriteAtlas = atlas;

			// The bounds take in every part found, each spanning down from the origin.
			Rect spriteBounds = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			for (int i = 0; i < sprites.Length; ++i)
			{
				if (sprites[i] != null && sprites[i].sprite != null)
				{
					Rect partBounds = sprites[i].sprite.GetBound();
					spriteBounds.xMin = Mathf.Min(spriteBounds.xMin, partBounds.xMin);
					spriteBounds.yMin = Mathf.Min(spriteBounds.yMin, partBounds.yMin);
					spriteBounds.xMax = Mathf.Max(spriteBounds.xMax, partBounds.xMax);
					spriteBounds.yMax = Mathf.Max(spriteBounds.yMax, partBounds.yMax);
				}
			}
			Bounds = spriteBounds;

			if (spriteAtlas != null && HasAllParts())
			{
				storedSprite = spriteAtlas.StoreNewSprite(new StoredSprite(this), null);
				storedSprite.AddReference();
			}
		}

		public override void SceneObjectDestroyed()
		{
			ReleaseStoredSprite();
			base.SceneObjectDestroyed();
		}

		private void ReleaseStoredSprite()
		{
			if (storedSprite == null)
			{
				return;
			}

			storedSprite.RemoveReference();
			if (storedSprite.numRefs == 0 && !storedSprite.persistThroughClear && spriteAtlas != null)
			{
				spriteAtlas.RemoveStoredSpriteFromAtlas(storedSprite);
			}
			storedSprite = null;
		}

		private bool HasAllParts()
		{
			for (int i = 0; i < sprites.Length; ++i)
			{
				if (sprites[i] == null || sprites[i].sprite == null)
				{
					return false;
				}
			}

			return sprites.Length > 0;
		}

		private static int GetPartCount(SpriteTypes type)
		{
			switch (type)
			{
				case SpriteTypes.THREE_PATCH:
					return 3;
				case SpriteTypes.NINE_PATCH:
					return 9;
				default:
					return 1;
			}
		}
	}
}
