// Stands in for the SimpleJSON plug-in (SimpleJSON.JSONNode, the version with JSONClass/JSONData): a node of a
// parsed JSON tree. Indexing a missing key gives a node that equals null, whose AsObject/AsArray are empty
// and whose Value is ""; a JSON null also equals null. Scalars keep their text: Value is it unquoted, AsInt/
// AsFloat/AsBool read it, and ToString() gives the node as JSON text (every scalar as a quoted string).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex]
		{
			get { return null; }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return null; }
		}

		public virtual string Value
		{
			get { return ""; }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}

		/// <summary>"true"/"false" as written; any other non-empty text counts as true.</summary>
		public virtual bool AsBool
		{
			get
			{
				bool v;
				if (bool.TryParse(Value, out v))
				{
					return v;
				}
				return !string.IsNullOrEmpty(Value);
			}
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		/// <summary>True for a missing key's node and for a JSON null: both compare equal to null.</summary>
		internal virtual bool IsNullLike
		{
			get { return false; }
		}

		public override string ToString()
		{
			return "";
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
			JSONNode bNode = b as JSONNode;
			bool bNull = ReferenceEquals(b, null) || (!ReferenceEquals(bNode, null) && bNode.IsNullLike);
			return aNull && bNull;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		internal static string Quote(string s)
		{
			StringBuilder b = new StringBuilder(s.Length + 2);
			b.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': b.Append("\\\""); break;
					case '\\': b.Append("\\\\"); break;
					case '\n': b.Append("\\n"); break;
					case '\r': b.Append("\\r"); break;
					case '\t': b.Append("\\t"); break;
					case '\b': b.Append("\\b"); break;
					case '\f': b.Append("\\f"); break;
					default: b.Append(c); break;
				}
			}
			b.Append('"');
			return b.ToString();
		}
	}
}
