namespace pellaNo.Rendering
{
	/// <summary>
	/// A sprite stretched in nine parts: the corners, the edges and the middle.
	/// </summary>
	public class NinePatch
	{
		public SSpriteInfo[] sprites = new SSpriteInfo[9];
	}
}
