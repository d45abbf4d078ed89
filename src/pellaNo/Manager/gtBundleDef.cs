namespace pellaNo.Manager
{
	/// <summary>
	/// Where an asset bundle comes from: its address and its version.
	/// </summary>
	public class gtBundleDef
	{
		public string url;
		public int version;

		public gtBundleDef(string url, int version)
		{
			this.url = url;
			this.version = version;
		}
	}
}
