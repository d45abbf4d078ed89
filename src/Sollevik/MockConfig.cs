namespace Sollevik
{
	/// <summary>
	/// The mock services' settings (Resources/sollevik-mock): how often a mock call fails, and the
	/// store's products.
	/// A call draws a number in [0, TotalRate): below Step1 it fails as a server error, below Step2 as
	/// no network, below Step3 as cancelled by the user; from Step3 up it succeeds (Generator.GetMockError).
	/// </summary>
	public class MockConfig
	{
		public float Step1 { get; set; }
		public float Step2 { get; set; }
		public float Step3 { get; set; }
		public float TotalRate { get; set; }

		/// <summary>
		/// The products PurchaseMockService sells and WalletMockService deposits.
		/// </summary>
		public Product[] Products { get; set; }

		/// <summary>
		/// True when no failure rate is set, so no mock call fails on purpose.
		/// </summary>
		public bool IsNull()
		{
			return TotalRate <= 0;
		}
	}
}
