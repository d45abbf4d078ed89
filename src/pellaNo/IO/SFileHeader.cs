using System.Text;
using pellaNo.Manager;

namespace pellaNo.IO
{
	/// <summary>
	/// The header in front of a framework data file: the tag "BLFF" (or "BLUF" for files made for
	/// Unity), then four ints: the data code (a FourCC of what the file holds), the version, the
	/// flags (kBlFileHeaderFlags_Compressed when the data is zlib-compressed) and the size of the
	/// data after the header.
	/// </summary>
	public class SFileHeader
	{
		private const int kTagSize = 4;
		private const int kHeaderSize = kTagSize + 4 * 4;

		public int dataCode;
		public int version;
		public int fileFlag;
		public int fileSize;

		/// <summary>
		/// Reads the header at the buffer's read cursor. Data that does not begin with a header
		/// gives kNotBlFile and leaves the cursor where it was.
		/// </summary>
		public BlErrorCode Read(gtBuffer buffer)
		{
			if (buffer.Size - buffer.Index < kHeaderSize)
			{
				return BlErrorCode.kNotBlFile;
			}

			string tag = Encoding.ASCII.GetString(buffer.Data, buffer.Index, kTagSize);
			if (tag != gtFileManager.kBlFileHeaderTag && tag != gtFileManager.kBlUnityFileHeaderTag)
			{
				return BlErrorCode.kNotBlFile;
			}

			buffer.Increment(kTagSize);
			dataCode = buffer.ReadInt32();
			version = buffer.ReadInt32();
			fileFlag = buffer.ReadInt32();
			fileSize = buffer.ReadInt32();

			return buffer.lastError;
		}
	}
}
