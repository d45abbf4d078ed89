// Stands in for the Adjust SDK (com.adjust.sdk.AdjustEvent): an event token with an optional revenue; nothing reads them.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken)
		{
		}

		public void setRevenue(double amount, string currency)
		{
		}
	}
}
