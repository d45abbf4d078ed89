// Stands in for the SimpleJSON plug-in (SimpleJSON.JSONArray): a JSON array; foreach gives its JSONNodes, and
// an index past the end gives a node that equals null.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= list.Count)
				{
					return new JSONMissing();
				}
				return list[aIndex];
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(); }
		}

		public override int Count
		{
			get { return list.Count; }
		}

		internal void Add(JSONNode aItem)
		{
			list.Add(aItem);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			b.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0)
				{
					b.Append(',');
				}
				b.Append(list[i].ToString());
			}
			b.Append(']');
			return b.ToString();
		}
	}
}
