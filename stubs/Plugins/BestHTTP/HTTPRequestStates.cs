// Stands in for the BestHTTP plug-in (BestHTTP.HTTPRequestStates): where a request is in its life.
namespace BestHTTP
{
	public enum HTTPRequestStates
	{
		/// <summary>Made, not sent yet.</summary>
		Initial,
		/// <summary>Send() was called.</summary>
		Queued,
		/// <summary>On the wire.</summary>
		Processing,
		/// <summary>A response arrived (of any status code).</summary>
		Finished,
		/// <summary>It failed; HTTPRequest.Exception tells why.</summary>
		Error,
		/// <summary>No connection within ConnectTimeout.</summary>
		ConnectionTimedOut,
		/// <summary>No complete response within Timeout.</summary>
		TimedOut
	}
}
