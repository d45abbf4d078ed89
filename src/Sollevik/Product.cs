namespace Sollevik
{
	/// <summary>
	/// A product of the store: Currency is the amount of currency it gives, Payment its price, Type a ProductType.
	/// </summary>
	public class Product : Model
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public int Currency { get; set; }
		public int Payment { get; set; }
		public string Type { get; set; }
	}
}
