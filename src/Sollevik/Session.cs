namespace Sollevik
{
	/// <summary>
	/// A signed-in session: SessionId goes with every request to the platform and the game server.
	/// </summary>
	public class Session : Model
	{
		public string SessionId { get; set; }
		public string Guid { get; set; }
		public string ExpDate { get; set; }

		/// <summary>
		/// For logs: the user and the expiry, not the session id.
		/// </summary>
		public override string ToString()
		{
			return "Session(Guid=" + Guid + ", ExpDate=" + ExpDate + ")";
		}
	}
}
