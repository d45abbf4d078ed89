using System;
using System.Collections.Generic;

namespace pellaNo.Collections
{
	/// <summary>
	/// A table of values keyed by an int (mostly a gtHelpers.Hash). Reading a key that is not in
	/// the table gives the default value (null for classes).
	/// </summary>
	public class gtHashTable<T>
	{
		private Dictionary<int, T> table;

		public gtHashTable()
		{
			table = new Dictionary<int, T>();
		}

		public gtHashTable(int capacity)
		{
			table = new Dictionary<int, T>(capacity > 0 ? capacity : 0);
		}

		public T this[int key]
		{
			get
			{
				T value;
				return table.TryGetValue(key, out value) ? value : default(T);
			}
			set { table[key] = value; }
		}

		public void Add(int key, T value)
		{
			table.Add(key, value);
		}

		public void Remove(int key)
		{
			table.Remove(key);
		}

		/// <summary>
		/// Removes the entry of the key given as an object (an int).
		/// </summary>
		public void Remove(object key)
		{
			table.Remove(Convert.ToInt32(key));
		}

		public bool ContainsKey(int key)
		{
			return table.ContainsKey(key);
		}

		public bool Contains(int key)
		{
			return table.ContainsKey(key);
		}

		public void Clear()
		{
			table.Clear();
		}
	}
}
