using System;

namespace pellaNo.Rendering
{
	/// <summary>
	/// One texture atlas the game manager sets up at start, named as the FlashScenes ask for it.
	/// </summary>
	[Serializable]
	public class TextureAtlasInfo
	{
		public string atlasName = string.Empty;
	}
}
