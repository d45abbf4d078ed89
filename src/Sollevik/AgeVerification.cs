namespace Sollevik
{
	/// <summary>
	/// A user's registered birth month ("YYYY-MM") and what the user paid this month.
	/// </summary>
	public class AgeVerification : Model
	{
		public string AppId { get; set; }
		public string Birthmonth { get; set; }
		public int MonthlyTotalPayment { get; set; }
		public string Platform { get; set; }
	}
}
