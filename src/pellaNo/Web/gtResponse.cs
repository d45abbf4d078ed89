using System.Collections.Generic;
using System.Text;

namespace pellaNo.Web
{
	/// <summary>
	/// The answer to a gtRequest: status code and text, headers and body. A request that got no
	/// answer (no connection, timeout) has status code 0 and the failure as its status text.
	/// </summary>
	public class gtResponse
	{
		private readonly int statusCode;
		private readonly string statusString;
		private readonly string responseString;
		private readonly List<KeyValuePair<string, string>> headers;

		public gtResponse(int statusCode, string statusString, string responseString, List<KeyValuePair<string, string>> headers)
		{
			this.statusCode = statusCode;
			this.statusString = statusString ?? string.Empty;
			this.responseString = responseString ?? string.Empty;
			this.headers = headers ?? new List<KeyValuePair<string, string>>();
		}

		public int StatusCode
		{
			get { return statusCode; }
		}

		public string ResponseString
		{
			get { return responseString; }
		}

		public string GetStatusString()
		{
			return statusString;
		}

		/// <summary>
		/// One "name: value" line per header, in the order received.
		/// </summary>
		public string headersToString()
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < headers.Count; ++i)
			{
				builder.Append(headers[i].Key).Append(": ").Append(headers[i].Value).Append('\n');
			}
			return builder.ToString();
		}
	}
}
