using System.Collections.Generic;

namespace pellaNo.Manager
{
	/// <summary>
	/// Hands out the gtBuffers that files are loaded through, so their memory is reused: the
	/// primary load buffer, and a pool of load buffers that grows when all are in use. A buffer in
	/// use is locked (IsBusy) until FreeBuffer clears it and gives it back. The sizes come from the
	/// game manager's BufferInfo settings; without them a buffer starts at 1024 bytes and grows.
	/// </summary>
	public static class gtBufferManager
	{
		private const int kDefaultBufferSize = 0x0400;

		private static gtBuffer primaryLoadBuffer;
		private static List<gtBuffer> pool = new List<gtBuffer>();
		private static BufferInfo poolInfo;

		/// <summary>
		/// The serialization buffer setting is taken for the game manager's sake; the save is written
		/// through buffers of its own (gtSerializationManager), so no buffer is kept for it here.
		/// </summary>
		public static void Create(BufferInfo primaryInfo, BufferInfo serializationInfo, int loadBufferCount)
		{
			primaryLoadBuffer = MakeBuffer(primaryInfo);
			poolInfo = primaryInfo;

			pool.Clear();
			for (int i = 0; i < loadBufferCount; ++i)
			{
				pool.Add(MakeBuffer(poolInfo));
			}
		}

		public static void Destroy()
		{
			primaryLoadBuffer = null;
			pool.Clear();
		}

		/// <summary>
		/// The primary load buffer, or a pool buffer while the primary one is in use.
		/// </summary>
		public static gtBuffer GetPrimaryLoadBuffer()
		{
			if (primaryLoadBuffer == null)
			{
				primaryLoadBuffer = MakeBuffer(null);
			}

			if (primaryLoadBuffer.IsBusy)
			{
				return GetBufferFromPool();
			}

			primaryLoadBuffer.Lock();
			return primaryLoadBuffer;
		}

		public static gtBuffer GetBufferFromPool()
		{
			for (int i = 0; i < pool.Count; ++i)
			{
				if (!pool[i].IsBusy)
				{
					pool[i].Lock();
					return pool[i];
				}
			}

			gtBuffer buffer = MakeBuffer(poolInfo);
			pool.Add(buffer);
			buffer.Lock();
			return buffer;
		}

		public static void FreeBuffer(gtBuffer buffer)
		{
			if (buffer == null)
			{
				return;
			}

			buffer.Clear();
			buffer.Unlock();
		}

		private static gtBuffer MakeBuffer(BufferInfo info)
		{
			if (info == null)
			{
				return new gtBuffer(kDefaultBufferSize);
			}

			return new gtBuffer((int)info.bufferSize, info.lockBufferSize);
		}
	}
}
