using System;
using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// A font as the text renderer uses it: the font and the size its text is set at.
	/// </summary>
	[Serializable]
	public class SFont
	{
		public Font font;
		public int fontSize;

		public int GetFontSize()
		{
			return fontSize;
		}
	}
}
