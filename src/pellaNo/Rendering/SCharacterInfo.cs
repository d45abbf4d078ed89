using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// One drawn item of a RenderableText: a glyph quad (corners 0 and 1 on top, 2 and 3 at the
	/// bottom, coloured with the top and bottom colours), or an inline icon, which is a sprite
	/// object of its own and adds no vertices to the text mesh. The text renderer places them.
	/// </summary>
	public class SCharacterInfo
	{
		public char character;
		public RenderableSprite sprite;
		public Vector2[] verts;
		public Vector2[] uvs;
		public Color[] cols;

		public SCharacterInfo(RenderableSprite iconSprite)
		{
			sprite = iconSprite;
			verts = new Vector2[0];
			uvs = new Vector2[0];
			cols = new Color[0];
		}

		public SCharacterInfo(char glyph, Font glyphFont, Color topColour, Color bottomColour)
		{
			character = glyph;
			verts = new Vector2[4];
			uvs = new Vector2[4];
			cols = new Color[] { topColour, topColour, bottomColour, bottomColour };
		}
	}
}
