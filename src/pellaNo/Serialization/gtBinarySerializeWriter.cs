using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace pellaNo.Serialization
{
	/// <summary>
	/// Writes a [Serializable] object with the .Net binary formatter; gtBinarySerializeReader
	/// reads it back.
	/// </summary>
	public static class gtBinarySerializeWriter
	{
		public static byte[] SerializeObject(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, obj);
				return stream.ToArray();
			}
		}
	}
}
