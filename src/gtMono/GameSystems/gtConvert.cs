using System;
using System.Collections.Generic;

namespace gtMono.GameSystems
{
	/// <summary>
	/// Reads typed values out of parsed JSON (MiniJSON's dictionaries, where numbers come as long or
	/// double).
	/// </summary>
	public static class gtConvert
	{
		/// <summary>
		/// The value under the key converted to T, or defaultValue when the key is missing, its value
		/// is null or it does not convert.
		/// </summary>
		public static T ConvertJsonValue<T>(Dictionary<string, object> json, string key, T defaultValue)
		{
			object value;
			if (json == null || !json.TryGetValue(key, out value) || value == null)
			{
				return defaultValue;
			}

			if (value is T)
			{
				return (T)value;
			}

			try
			{
				return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}
	}
}
