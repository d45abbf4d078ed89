using System;
using System.Collections.Generic;
using JsonFx;

namespace Sollevik
{
	/// <summary>
	/// The error every Sollevik onError callback gets: a code (an ErrorType, an HTTP status, or an
	/// HttpStatusCode of the client side), a message, and what more the platform told (Payload, never
	/// null unless the platform sent it so).
	/// </summary>
	public class Error
	{
		public int Code { get; set; }
		public string Message { get; set; }
		public Dictionary<string, object> Payload { get; set; }

		public Error()
		{
			Payload = new Dictionary<string, object>();
		}

		public Error(int code, string message) : this()
		{
			Code = code;
			Message = message;
		}

		/// <summary>
		/// A failure on the client side: an answer that could not be read (a JsonDeserializationException)
		/// or another exception.
		/// </summary>
		public Error(Exception e) : this(e is JsonDeserializationException ? (int)HttpStatusCode.ParserFailed : (int)HttpStatusCode.ApplicationError, e.Message)
		{
			Payload["exception"] = e.GetType().Name;
		}

		public override string ToString()
		{
			return "Error(" + Code + ": " + Message + ")";
		}
	}
}
