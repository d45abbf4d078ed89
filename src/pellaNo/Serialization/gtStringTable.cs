using System.Collections.Generic;

namespace pellaNo.Serialization
{
	/// <summary>
	/// The strings of a serialized file, kept by their hash: a file stores a string as its 4-byte
	/// hash and the buffer's table maps it back (gtBuffer.GetStringFromTable).
	/// </summary>
	public class gtStringTable
	{
		private Dictionary<int, string> strings = new Dictionary<int, string>();

		/// <summary>
		/// The string of the hash, or null when the table does not hold it.
		/// </summary>
		public string RemapString(int hash)
		{
			string value;
			return strings.TryGetValue(hash, out value) ? value : null;
		}
	}
}
