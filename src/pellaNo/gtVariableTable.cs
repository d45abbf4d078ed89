// HelpMarker.cs calls gtVariableTable without importing pellaNo; this makes the name reach every
// file.
global using gtVariableTable = pellaNo.gtVariableTable;

using System;
using System.Collections.Generic;
using System.Text;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Serialization;

namespace pellaNo
{
	/// <summary>
	/// The game's variables: int values keyed by the hash of their name (0 when never set), which
	/// are saved through the serialization manager, and string values (the player's name) that the
	/// game sets again at every start. ListManager holds the word lists that FillInString draws
	/// from. Create starts a fresh table: the values come from the save when there is one, and
	/// from nothing when there is not (or when the save was wiped).
	/// </summary>
	public static class gtVariableTable
	{
		public static readonly string kVariableTableTypeId = "VTSD";
		public static readonly string kVariableTableName = "variable_table";
		public static readonly int kVariableTableVersion = 1;

		private class SSaveData : IGtSerializable
		{
			public Dictionary<int, int> values = new Dictionary<int, int>();

			public BlErrorCode SerializeOut(gtBuffer buffer)
			{
				buffer.AppendValue(values.Count);
				foreach (KeyValuePair<int, int> entry in values)
				{
					buffer.AppendValue(entry.Key);
					buffer.AppendValue(entry.Value);
				}
				return BlErrorCode.kSuccess;
			}

			public BlErrorCode SerializeIn(gtBuffer buffer)
			{
				values.Clear();
				int count = buffer.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					int key = buffer.ReadInt32();
					values[key] = buffer.ReadInt32();
				}
				return buffer.lastError;
			}
		}

		private static SSaveData saveData = new SSaveData();
		private static Dictionary<int, string> strings = new Dictionary<int, string>();
		private static gtListManager listManager;
		private static bool listManagerLoaded = false;

		public static gtListManager ListManager
		{
			get { return listManager; }
		}

		public static void Create(VariableTableInfo info)
		{
			strings = new Dictionary<int, string>();

			if (gtStaticComponent<gtSerializationManager>.Exists())
			{
				gtStaticComponent<gtSerializationManager>.Instance.RegisterSerializedData(kVariableTableTypeId, kVariableTableName, kVariableTableVersion, out saveData);
			}
			else
			{
				saveData = new SSaveData();
			}

			if (listManager != null && listManagerLoaded)
			{
				listManager.Destroy();
			}

			listManager = new gtListManager();
			listManagerLoaded = false;
			if (info != null && !string.IsNullOrEmpty(info.listFileName))
			{
				listManagerLoaded = listManager.Init(info.listDirectory, info.listFileName, info.maxListCategories) == BlErrorCode.kSuccess;
			}
		}

		public static int GetValue(int name)
		{
			int value;
			return saveData.values.TryGetValue(name, out value) ? value : 0;
		}

		public static int GetValue(string name)
		{
			return GetValue(gtHelpers.Hash(name));
		}

		public static void SetValue(int name, int value)
		{
			saveData.values[name] = value;
		}

		public static void SetValue(string name, int value)
		{
			SetValue(gtHelpers.Hash(name), value);
		}

		public static void SetString(string name, string value)
		{
			strings[gtHelpers.Hash(name)] = value;
		}

		/// <summary>
		/// Replaces every "{name}" in the text: by the string variable of that name, else by a random
		/// item of the list of that name ("list:category"), else by the int variable of that name if
		/// it has been set. A name that is none of these is left as it is. A list item may hold names
		/// of its own, which are filled in too.
		/// </summary>
		public static string FillInString(string text)
		{
			return FillInString(text, 0);
		}

		private static string FillInString(string text, int depth)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			StringBuilder result = new StringBuilder();
			int index = 0;
			while (index < text.Length)
			{
				int open = text.IndexOf('{', index);
				int close = open >= 0 ? text.IndexOf('}', open + 1) : -1;
				if (open < 0 || close < 0)
				{
					result.Append(text, index, text.Length - index);
					break;
				}

				result.Append(text, index, open - index);
				string name = text.Substring(open + 1, close - open - 1);
				string replacement = Lookup(name, depth);
				result.Append(replacement != null ? replacement : text.Substring(open, close - open + 1));
				index = close + 1;
			}

			return result.ToString();
		}

		private static string Lookup(string name, int depth)
		{
			int hash = gtHelpers.Hash(name);

			string value;
			if (strings.TryGetValue(hash, out value))
			{
				return value;
			}

			if (listManager != null && listManager.GetList(hash) != null)
			{
				string item = listManager.GetRandomItem(hash);
				// A list item naming its own list would never end; past a few levels the item is
				// kept as it is.
				return depth < 8 ? FillInString(item, depth + 1) : item;
			}

			int number;
			if (saveData.values.TryGetValue(hash, out number))
			{
				return number.ToString();
			}

			return null;
		}
	}
}
