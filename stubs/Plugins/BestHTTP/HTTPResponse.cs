// Stands in for the BestHTTP plug-in (BestHTTP.HTTPResponse): the status and body of a response.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		private readonly byte[] data;
		private string dataAsText;

		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			this.data = data;
		}

		public int StatusCode { get; private set; }

		/// <summary>The reason phrase of the status line.</summary>
		public string Message { get; private set; }

		/// <summary>True for a 2xx or 304 status.</summary>
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		/// <summary>The body read as UTF-8 text.</summary>
		public string DataAsText
		{
			get
			{
				if (dataAsText == null && data != null)
				{
					dataAsText = Encoding.UTF8.GetString(data);
				}
				return dataAsText;
			}
		}
	}
}
