namespace Sollevik
{
	/// <summary>
	/// A user's wallet: the paid and the free currency, Currency being their sum.
	/// </summary>
	public class Balance : Model
	{
		public string Guid { get; set; }
		public string AppId { get; set; }
		public int Currency { get; set; }
		public int PaidCurrency { get; set; }
		public int FreeCurrency { get; set; }
	}
}
