// Stands in for the JsonFx 1.x plug-in (JsonFx.JsonWriter; the game has it in namespace JsonFx): Serialize writes
// compact JSON of dictionaries (as objects), arrays and other collections (as arrays), strings, numbers, bools,
// null, enums (by name), dates (ISO 8601, UTC) and any other object by its public properties, then fields.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace JsonFx
{
	public class JsonWriter
	{
		public static string Serialize(object data)
		{
			StringBuilder builder = new StringBuilder();
			Write(builder, data);
			return builder.ToString();
		}

		private static void Write(StringBuilder b, object value)
		{
			if (value == null)
			{
				b.Append("null");
				return;
			}
			if (value is string || value is char || value is Guid || value is Uri || value is TimeSpan || value is Version)
			{
				WriteString(b, value.ToString());
				return;
			}
			if (value is bool)
			{
				b.Append((bool)value ? "true" : "false");
				return;
			}
			if (value is Enum)
			{
				WriteString(b, value.ToString());
				return;
			}
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				if (date.Kind == DateTimeKind.Local)
				{
					date = date.ToUniversalTime();
				}
				WriteString(b, date.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture));
				return;
			}
			if (value is float)
			{
				b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (value is double)
			{
				b.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
			{
				b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is IDictionary)
			{
				b.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
					{
						b.Append(',');
					}
					first = false;
					WriteString(b, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					b.Append(':');
					Write(b, entry.Value);
				}
				b.Append('}');
				return;
			}
			if (value is IEnumerable)
			{
				b.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						b.Append(',');
					}
					first = false;
					Write(b, item);
				}
				b.Append(']');
				return;
			}
			WriteObject(b, value);
		}

		private static void WriteObject(StringBuilder b, object value)
		{
			Type type = value.GetType();
			b.Append('{');
			bool first = true;
			// Members are written under their own names and none is skipped for an attribute here,
			// whereas JsonFx itself leaves out members marked [JsonIgnore] and writes a member
			// marked [JsonName] under that name.
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || property.GetGetMethod() == null || property.GetIndexParameters().Length > 0)
				{
					continue;
				}
				WriteMember(b, ref first, property.Name, property.GetValue(value, null));
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				WriteMember(b, ref first, field.Name, field.GetValue(value));
			}
			b.Append('}');
		}

		private static void WriteMember(StringBuilder b, ref bool first, string name, object value)
		{
			if (!first)
			{
				b.Append(',');
			}
			first = false;
			WriteString(b, name);
			b.Append(':');
			Write(b, value);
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
							b.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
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
