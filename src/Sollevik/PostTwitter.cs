namespace Sollevik
{
	/// <summary>
	/// A post to Twitter (ISnsService.PostToTwitter).
	/// </summary>
	public class PostTwitter : Model
	{
	}
}
