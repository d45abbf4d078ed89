namespace pellaNo.Manager
{
	/// <summary>
	/// Runs the framework's timed screen effects once per frame from the game manager's update.
	/// This game starts no such effects, so a frame has nothing to advance.
	/// </summary>
	public static class gtEffectManager
	{
		public static void Update()
		{
		}
	}
}
