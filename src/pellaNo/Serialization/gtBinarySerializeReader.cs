using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace pellaNo.Serialization
{
	/// <summary>
	/// Reads an object written by gtBinarySerializeWriter from size bytes of data, starting at
	/// startIndex.
	/// </summary>
	public static class gtBinarySerializeReader
	{
		public static object DeserializeObject(byte[] data, int startIndex, int size)
		{
			using (MemoryStream stream = new MemoryStream(data, startIndex, size))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				return formatter.Deserialize(stream);
			}
		}
	}
}
