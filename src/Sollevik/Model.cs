namespace Sollevik
{
	/// <summary>
	/// Base of the SDK's data models. A service whose answer carries no data hands on a plain Model.
	/// </summary>
	public class Model
	{
	}
}
