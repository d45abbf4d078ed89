namespace Sollevik
{
	/// <summary>
	/// Holds the parts of a CurrencyInfo.
	/// </summary>
	public class CurrencyInfoModel
	{
		/// <summary>
		/// Currency put into the wallet, free and paid.
		/// </summary>
		public class Currency
		{
			public int FreeQuantity { get; set; }
			public int PaidQuantity { get; set; }
		}

		/// <summary>
		/// Currency taken out of the wallet, free and paid.
		/// </summary>
		public class Payment
		{
			public int FreeQuantity { get; set; }
			public int PaidQuantity { get; set; }
		}
	}
}
