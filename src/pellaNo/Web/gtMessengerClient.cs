namespace pellaNo.Web
{
	/// <summary>
	/// Client of the framework's messenger service, named in the game manager's message triage
	/// callback. The game opens no messenger connection.
	/// </summary>
	public class gtMessengerClient
	{
	}
}
