namespace pellaNo
{
	/// <summary>
	/// The per-frame hook for events dispatched outside of an object's own gtEventHandler. The
	/// game's code raises every event directly through the handlers, so no event waits here and
	/// the frame's update has nothing to send.
	/// </summary>
	public static class gtEventManager
	{
		public static void Update()
		{
		}
	}
}
