namespace pellaNo.Rendering
{
	/// <summary>
	/// One sprite of a batch file: the sprite and its place (in pixels) in the batch image.
	/// </summary>
	public class blBatch2DSpriteEntry
	{
		public int x;
		public int y;
		public SSpriteInfo sprite;
	}
}
