using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// A FlashScene's own state for one of its sprites: the sprite drawn, whether it shows, its
	/// tint, and where the scene last placed it (for buttons also its drawn size). Buttons and
	/// text fields are flagged by the scene's users.
	/// </summary>
	public class LocalSprite
	{
		public SSpriteInfo sprite;
		public string name;
		public bool isVisible = true;
		public Color spriteColor = Color.white;
		public Vector3 localPosition;
		public float realWidth;
		public float realHeight;
		public bool isButton;
		public bool isTextField;

		public LocalSprite(SSpriteInfo sprite, string name)
		{
			this.name = name;
			SetSpriteVariables(sprite);
		}

		/// <summary>
		/// Switches to the given sprite; its size becomes the drawn size until the scene places it.
		/// </summary>
		public void SetSpriteVariables(SSpriteInfo newSprite)
		{
			sprite = newSprite;
			if (sprite != null)
			{
				realWidth = sprite.spriteWidth;
				realHeight = sprite.spriteHeight;
			}
		}
	}
}
