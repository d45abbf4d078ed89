// Stands in for the Unity engine (UnityEngine.UI.Text): holds its string, font and size; nothing is drawn. Its size is
// measured by a plain rule, as no font outlines are here: narrow characters take half an em, wide (East Asian) ones a
// whole em, and each line is one em high; lines wrap at the width of the text's rectangle.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// The engine's built-in font, shared by every text that was given none.
		private static Font builtinFont;

		private static readonly Regex richTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_Text == newText)
					return;
				m_Text = newText;
				SetVerticesDirty();
			}
		}

		public Font font
		{
			get
			{
				if (m_Font == null)
				{
					if (builtinFont == null)
					{
						builtinFont = new Font();
						builtinFont.name = "Arial";
					}
					m_Font = builtinFont;
				}
				return m_Font;
			}
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set
			{
				m_FontSize = value;
				SetVerticesDirty();
			}
		}

		// The width of the widest line, unwrapped.
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in Lines())
					widest = Math.Max(widest, LineWidth(line));
				return widest;
			}
		}

		// The height of all lines, wrapped at the rectangle's width.
		public virtual float preferredHeight
		{
			get
			{
				RectTransform rt = rectTransform;
				float wrapWidth = rt != null ? rt.rect.width : 0f;
				int lines = 0;
				foreach (string line in Lines())
				{
					float width = LineWidth(line);
					lines += wrapWidth > 0f && width > wrapWidth ? (int)Math.Ceiling(width / wrapWidth) : 1;
				}
				return lines * m_FontSize;
			}
		}

		private string[] Lines()
		{
			return richTextTag.Replace(m_Text, string.Empty).Split('\n');
		}

		private float LineWidth(string line)
		{
			float width = 0f;
			foreach (char c in line)
				width += IsWide(c) ? m_FontSize : m_FontSize * 0.5f;
			return width;
		}

		private static bool IsWide(char c)
		{
			return (c >= '\u1100' && c <= '\u115F') || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
				|| (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60')
				|| (c >= '\uFFE0' && c <= '\uFFE6');
		}
	}
}
