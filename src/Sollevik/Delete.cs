namespace Sollevik
{
	/// <summary>
	/// The answer to a removal: when it happened.
	/// </summary>
	public class Delete : Model
	{
		public string DelDate { get; set; }
	}
}
