// Stands in for the MiniJSON plug-in (MiniJSON.Json). Deserialize gives Dictionary<string, object> for objects,
// List<object> for arrays, long for whole numbers, double for the others, bool, string or null; the text is
// parsed by System.Text.Json, and text that is not JSON gives null. Serialize writes dictionaries, lists and
// arrays, strings, numbers, bools and null; any other value is written as the string of its ToString().
// Serialize(obj, true) indents the output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, options))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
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
						List<object> list = new List<object>();
						foreach (JsonElement item in e.EnumerateArray())
						{
							list.Add(ToObject(item));
						}
						return list;
					}
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					{
						string raw = e.GetRawText();
						long l;
						// A whole number written with an exponent, such as 1e5, or one beyond the
						// long range gives a double here (1e5 gives 100000), whereas MiniJSON
						// itself tries only long on text without a point and so gives 0 for both.
						if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
						{
							return l;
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

		public static string Serialize(object obj)
		{
			return Serialize(obj, false);
		}

		public static string Serialize(object obj, bool pretty)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, obj, pretty, 0);
			return builder.ToString();
		}

		private static void Write(StringBuilder b, object value, bool pretty, int depth)
		{
			if (value == null)
			{
				b.Append("null");
			}
			else if (value is string)
			{
				WriteString(b, (string)value);
			}
			else if (value is bool)
			{
				b.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				b.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
					{
						b.Append(',');
					}
					first = false;
					NewLine(b, pretty, depth + 1);
					WriteString(b, entry.Key.ToString());
					b.Append(pretty ? ": " : ":");
					Write(b, entry.Value, pretty, depth + 1);
				}
				if (!first)
				{
					NewLine(b, pretty, depth);
				}
				b.Append('}');
			}
			else if (value is IList)
			{
				IList list = (IList)value;
				b.Append('[');
				bool first = true;
				foreach (object item in list)
				{
					if (!first)
					{
						b.Append(',');
					}
					first = false;
					NewLine(b, pretty, depth + 1);
					Write(b, item, pretty, depth + 1);
				}
				if (!first)
				{
					NewLine(b, pretty, depth);
				}
				b.Append(']');
			}
			else if (value is char)
			{
				WriteString(b, value.ToString());
			}
			else if (value is float)
			{
				b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				b.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is ulong
				|| value is short || value is ushort || value is sbyte || value is byte)
			{
				b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(b, value.ToString());
			}
		}

		private static void NewLine(StringBuilder b, bool pretty, int depth)
		{
			if (pretty)
			{
				b.Append('\n');
				b.Append('\t', depth);
			}
		}

		private static void WriteString(StringBuilder b, string s)
		{
			b.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': b.Append("\\\""); break;
					case '\\': b.Append("\\\\"); break;
					case '\b': b.Append("\\b"); break;
					case '\f': b.Append("\\f"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					case '\t': b.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							b.Append("\\u");
							b.Append(((int)c).ToString("x4"));
						}
						else
						{
							b.Append(c);
						}
						break;
				}
			}
			b.Append('"');
		}
	}
}
