namespace Sollevik
{
	/// <summary>
	/// Whether the user has agreed to the app's terms (App).
	/// </summary>
	public class Terms : Model
	{
		public bool App { get; set; }
	}
}
