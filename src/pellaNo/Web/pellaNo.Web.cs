/*
 * Outcome codes for a send attempt and for triaging an item.
 */
namespace pellaNo.Web
{
	public enum SendResult
	{
		Success,
		NetworkError,
		RemoteError,

		/// <summary>
		/// Implicitly equals 3, the count of the members above it.
		/// </summary>
		ResultCount
	}

	public enum TriageResult
	{
		Handle,
		IgnoreForNow,
		Discard,

		Count
	}
}
