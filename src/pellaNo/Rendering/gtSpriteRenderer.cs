using UnityEngine;
using pellaNo.Objects;

namespace pellaNo.Rendering
{
	/// <summary>
	/// Makes sprite objects from atlas sprites.
	/// </summary>
	public static class gtSpriteRenderer
	{
		/// <summary>
		/// Makes a new object showing the one sprite, tinted by colour and scaled by scale, under
		/// the parent when one is given. The position is where the alignment point of the sprite
		/// goes: its left or its centre, at half its height. With a marker the sprite is attached
		/// to it, taking the marker's sorting layer and object layer when asked, with the order
		/// offset.
		/// </summary>
		public static RenderableSprite CreateSingleSprite(SSpriteInfo sprite, Vector2 position, SceneCamera.Alignments alignment, Color colour,
			TextureAtlas atlas, float scale, string name, Transform parent, Marker marker, bool useMarkerSortLayer, int sortOrderOffset,
			bool useMarkerObjectLayer, bool isHudElement)
		{
			GameObject spriteObject = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(RenderableSprite));
			RenderableSprite renderableSprite = spriteObject.GetComponent<RenderableSprite>();
			renderableSprite.SpriteType = RenderableSprite.SpriteTypes.SINGLE;

			LocalSprite localSprite = new LocalSprite(sprite, sprite != null ? sprite.name : name);
			localSprite.spriteColor = colour;
			renderableSprite.SetSprites(new LocalSprite[] { localSprite }, atlas);

			if (parent != null)
			{
				spriteObject.transform.SetParent(parent, false);
			}

			float width = sprite != null ? sprite.spriteWidth * scale : 0.0f;
			float height = sprite != null ? sprite.spriteHeight * scale : 0.0f;
			Vector3 localPosition = new Vector3(position.x, position.y + height / 2.0f, 0.0f);
			if (alignment == SceneCamera.Alignments.MIDDLE_CENTER)
			{
				localPosition.x -= width / 2.0f;
			}

			spriteObject.transform.localPosition = localPosition;
			spriteObject.transform.localScale = new Vector3(scale, scale, 1.0f);

			if (marker != null)
			{
				renderableSprite.AttachToMarker(marker, useMarkerSortLayer, sortOrderOffset, useMarkerObjectLayer);
			}

			if (isHudElement)
			{
				renderableSprite.IsHudElement = true;
			}

			return renderableSprite;
		}
	}
}
