// Stands in for the JsonFx 1.x plug-in (JsonFx.JsonDeserializationException): text that is not JSON.
using System;

namespace JsonFx
{
	public class JsonDeserializationException : JsonSerializationException
	{
		public JsonDeserializationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
