namespace Sollevik
{
	/// <summary>
	/// The answer to a wallet operation: the currency put in (Currency), the currency paid out (Payment) and the balance after it.
	/// </summary>
	public class CurrencyInfo : Model
	{
		public string Operation { get; set; }
		public CurrencyInfoModel.Currency Currency { get; set; }
		public CurrencyInfoModel.Payment Payment { get; set; }
		public Balance Balance { get; set; }
	}
}
