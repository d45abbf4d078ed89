namespace Sollevik
{
	/// <summary>
	/// The answer of the real-time messaging service to a join, leave or event registration.
	/// </summary>
	public class RmsResult : Model
	{
	}
}
