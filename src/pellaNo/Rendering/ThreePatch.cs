namespace pellaNo.Rendering
{
	/// <summary>
	/// A sprite stretched in three parts: left, middle and right.
	/// </summary>
	public class ThreePatch
	{
		public SSpriteInfo[] sprites = new SSpriteInfo[3];
	}
}
