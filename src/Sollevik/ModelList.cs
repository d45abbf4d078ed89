namespace Sollevik
{
	/// <summary>
	/// A page of models: List holds the entries given, TotalCount how many there are in all.
	/// </summary>
	public class ModelList<T> : Model
	{
		public T[] List { get; set; }
		public int TotalCount { get; set; }
	}
}
