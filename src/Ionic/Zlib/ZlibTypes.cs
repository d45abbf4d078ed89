/*
 * Enums and constants shared by the zlib compressor and decompressor: compression levels with
 * numbered aliases, mode, strategy, internal block states and deflate flavors, flush kinds, stream
 * flavors, status codes and working-buffer sizes.
 */
namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore = 0,
		BlockDone,
		FinishStarted,
		FinishDone
	}

	public enum CompressionLevel
	{
		/// <summary>
		/// None and Level0 share 0. BestSpeed, Default and BestCompression are aliases of Level1,
		/// Level6 and Level9.
		/// </summary>
		None = 0,
		Level0 = 0,
		BestSpeed = 1,
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		Level4 = 4,
		Level5 = 5,
		Default = 6,
		Level6 = 6,
		Level7 = 7,
		Level8 = 8,
		BestCompression = 9,
		Level9 = 9
	}

	public enum CompressionMode
	{
		Compress = 0,
		Decompress
	}

	public enum CompressionStrategy
	{
		Default = 0,
		Filtered,
		HuffmanOnly
	}

	internal enum DeflateFlavor
	{
		Store = 0,
		Fast,
		Slow
	}

	public enum FlushType
	{
		None = 0,
		Partial,
		Sync,
		Full,
		Finish
	}

	public static class ZlibConstants
	{
		/// <summary>
		/// WindowBitsDefault equals the maximum, 15. Error codes are negative, while success and
		/// progress codes are 0 or above.
		/// </summary>
		public const int WindowBitsMax = 15;
		public const int WindowBitsDefault = WindowBitsMax;
		public const int Z_OK = 0;
		public const int Z_STREAM_END = 1;
		public const int Z_NEED_DICT = 2;
		public const int Z_STREAM_ERROR = -2;
		public const int Z_DATA_ERROR = -3;
		public const int Z_BUF_ERROR = -5;
		public const int WorkingBufferSizeDefault = 16384;
		public const int WorkingBufferSizeMin = 1024;
	}

	internal enum ZlibStreamFlavor
	{
		/// <summary>
		/// Starts at 1950, so DEFLATE is 1951 and GZIP is 1952.
		/// </summary>
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
