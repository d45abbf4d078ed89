// Stands in for the SimpleJSON plug-in (SimpleJSON.JSONClass): a JSON object, keys in the order read. It has
// ContainsKey and a foreach typed KeyValuePair<string, JSONNode>, as the game uses it.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
		private readonly List<string> order = new List<string>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return dict.TryGetValue(aKey, out node) ? node : new JSONMissing();
			}
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= order.Count)
				{
					return null;
				}
				return dict[order[aIndex]];
			}
		}

		public override int Count
		{
			get { return dict.Count; }
		}

		public bool ContainsKey(string aKey)
		{
			return dict.ContainsKey(aKey);
		}

		/// <summary>Sets the key; a repeated key keeps its first place and takes the later value.</summary>
		internal void Add(string aKey, JSONNode aItem)
		{
			if (!dict.ContainsKey(aKey))
			{
				order.Add(aKey);
			}
			dict[aKey] = aItem;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (string key in order)
			{
				yield return new KeyValuePair<string, JSONNode>(key, dict[key]);
			}
		}

		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			b.Append('{');
			for (int i = 0; i < order.Count; i++)
			{
				if (i > 0)
				{
					b.Append(',');
				}
				b.Append(Quote(order[i]));
				b.Append(':');
				b.Append(dict[order[i]].ToString());
			}
			b.Append('}');
			return b.ToString();
		}
	}
}
