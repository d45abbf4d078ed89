namespace Sollevik
{
	/// <summary>
	/// A post to Facebook (ISnsService.PostToFacebook).
	/// </summary>
	public class PostFacebook : Model
	{
	}
}
