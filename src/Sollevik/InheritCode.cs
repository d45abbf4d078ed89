namespace Sollevik
{
	/// <summary>
	/// A transfer code: with its password it moves the user to another device, once (Available).
	/// </summary>
	public class InheritCode : Model
	{
		public string AppId { get; set; }
		public bool Available { get; set; }
		public string Code { get; set; }
		public string Guid { get; set; }
	}
}
