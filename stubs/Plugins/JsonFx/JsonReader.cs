// Stands in for the JsonFx 1.x plug-in (JsonFx.JsonReader; the game has it in namespace JsonFx). The text is
// parsed by System.Text.Json into JsonFx's loose shapes: Dictionary<string, object> for objects, arrays typed by
// their items (Dictionary<string, object>[] when every item is an object, string[] when all are strings,
// object[] when they differ), int, long or double for numbers, bool, string, null. Deserialize<T> and
// CoerceType<T> then fill T by reflection (see TypeCoercion). Text that is not JSON throws
// JsonDeserializationException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace JsonFx
{
	public class JsonReader
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return default(T);
			}
			object parsed;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(value, options))
				{
					parsed = ToObject(doc.RootElement);
				}
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
			return (T)TypeCoercion.CoerceType(typeof(T), parsed);
		}

		/// <summary>Builds a T from a loose value such as a Dictionary&lt;string, object&gt; read before.</summary>
		public static T CoerceType<T>(object value)
		{
			return (T)TypeCoercion.CoerceType(typeof(T), value);
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					{
						Dictionary<string, object> dict = new Dictionary<string, object>();
						foreach (JsonProperty p in e.EnumerateObject())
						{
							dict[p.Name] = ToObject(p.Value);
						}
						return dict;
					}
				case JsonValueKind.Array:
					{
						List<object> items = new List<object>();
						foreach (JsonElement item in e.EnumerateArray())
						{
							items.Add(ToObject(item));
						}
						return ToTypedArray(items);
					}
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					{
						string raw = e.GetRawText();
						if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
						{
							int i;
							if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
							{
								return i;
							}
							long l;
							if (long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
							{
								return l;
							}
						}
						return double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
					}
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>An array of the items' one shared type, or object[] when they differ (or a value type meets null).</summary>
		private static Array ToTypedArray(List<object> items)
		{
			Type itemType = null;
			bool hasNull = false;
			foreach (object item in items)
			{
				if (item == null)
				{
					hasNull = true;
				}
				else if (itemType == null)
				{
					itemType = item.GetType();
				}
				else if (itemType != item.GetType())
				{
					itemType = typeof(object);
				}
			}
			if (itemType == null || (hasNull && itemType.IsValueType))
			{
				itemType = typeof(object);
			}
			Array array = Array.CreateInstance(itemType, items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				array.SetValue(items[i], i);
			}
			return array;
		}
	}
}
