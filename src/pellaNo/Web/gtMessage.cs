namespace pellaNo.Web
{
	/// <summary>
	/// A message delivered by the messenger service, named in the game manager's message triage
	/// callback.
	/// </summary>
	public class gtMessage
	{
	}
}
