using System.IO;
using System.IO.Compression;

namespace pellaNo.IO
{
	/// <summary>
	/// Unpacks the compressed data of a framework file (zlib streams).
	/// </summary>
	public static class blCompression
	{
		/// <summary>
		/// Unpacks the data at the buffer's read cursor, at most size bytes of it (all that is left
		/// when less is there), and moves the cursor past what it took. Null for a type it cannot
		/// unpack.
		/// </summary>
		public static byte[] Uncompress(gtBuffer buffer, int size, ECompressionType compressionType)
		{
			if (compressionType != ECompressionType.ZLib)
			{
				gtLogger.LogError("pellaNo", BlErrorCode.kBadOperation, "Unsupported compression " + compressionType.ToString());
				return null;
			}

			int available = buffer.Size - buffer.Index;
			int count = (size > 0 && size < available) ? size : available;

			using (MemoryStream input = new MemoryStream(buffer.Data, buffer.Index, count))
			using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				zlib.CopyTo(output);
				buffer.Increment(count);
				return output.ToArray();
			}
		}
	}
}
