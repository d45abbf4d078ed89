using System.Collections.Generic;
using UnityEngine;
using pellaNo.Objects;

namespace pellaNo.Rendering
{
	/// <summary>
	/// Lays out the characters of a RenderableText. Glyphs take one em (the text's font size)
	/// each way, as the game's full-width text does; an icon takes its sprite's width. A line
	/// breaks at a newline and, with a maximum width above 0, before a character that would pass
	/// it. The anchor says which point of the laid-out block sits at the given position: its left
	/// or its centre, at half its height.
	/// </summary>
	public static class gtFontRenderer
	{
		public enum TextAlign
		{
			LEFT,
		}

		private static HashSet<RenderableText> texts = new HashSet<RenderableText>();

		public static void UpdateText(RenderableText text, Vector2 position, Color colour, SceneCamera.Alignments anchor, TextAlign align,
			float maxWidth, float lineSpacing)
		{
			float em = text.FontSize;
			float lineHeight = em + lineSpacing;
			float x = 0.0f;
			float y = 0.0f;
			float widest = 0.0f;

			List<SCharacterInfo> characters = text.Characters;
			Vector2[] origins = new Vector2[characters.Count];

			for (int i = 0; i < characters.Count; ++i)
			{
				SCharacterInfo character = characters[i];

				if (character.sprite == null && character.character == '\n')
				{
					x = 0.0f;
					y -= lineHeight;
					continue;
				}

				float width = em;
				if (character.sprite != null && character.sprite.Sprites.Length > 0 && character.sprite.Sprites[0].sprite != null)
				{
					width = character.sprite.Sprites[0].sprite.spriteWidth;
				}

				if (maxWidth > 0.0f && x > 0.0f && x + width > maxWidth)
				{
					x = 0.0f;
					y -= lineHeight;
				}

				origins[i] = new Vector2(x, y);
				x += width;
				if (x > widest)
				{
					widest = x;
				}
			}

			float height = -y + em;
			float offsetX = position.x;
			float offsetY = position.y + height / 2.0f;
			if (anchor == SceneCamera.Alignments.MIDDLE_CENTER)
			{
				offsetX -= widest / 2.0f;
			}

			for (int i = 0; i < characters.Count; ++i)
			{
				SCharacterInfo character = characters[i];
				float left = origins[i].x + offsetX;
				float top = origins[i].y + offsetY;

				if (character.sprite != null)
				{
					character.sprite.transform.localPosition = new Vector3(left, top - em / 2.0f, 0.0f);
				}
				else if (character.verts.Length == 4)
				{
					character.verts[0] = new Vector2(left, top);
					character.verts[1] = new Vector2(left + em, top);
					character.verts[2] = new Vector2(left, top - em);
					character.verts[3] = new Vector2(left + em, top - em);
				}
			}

			text.RealDimensions = new Vector2(widest, height);
			text.Dimensions = new Vector2(maxWidth > 0.0f ? maxWidth : widest, height);
			text.Colour = colour;
			texts.Add(text);

			text.UpdateTextMesh();
		}

		/// <summary>
		/// Forgets a text that is going away.
		/// </summary>
		public static void RemoveRenderableText(RenderableText text)
		{
			texts.Remove(text);
		}
	}
}
