// Stands in for the JsonFx 1.x plug-in (JsonFx.JsonSerializationException): the base of its serialization errors.
using System;

namespace JsonFx
{
	public class JsonSerializationException : InvalidOperationException
	{
		public JsonSerializationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
