using System;

namespace pellaNo.Objects
{
	/// <summary>
	/// The framework's exception; the error code form names the BlErrorCode in the message.
	/// </summary>
	public class gtException : Exception
	{
		public gtException(string message)
			: base(message)
		{
		}

		public gtException(string message, BlErrorCode errorCode)
			: base(message + " (" + errorCode.ToString() + ")")
		{
		}

		public gtException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
