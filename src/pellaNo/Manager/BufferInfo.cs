using System;
using UnityEngine;

namespace pellaNo.Manager
{
	[Serializable]
	public class BufferInfo
	{
		/// <summary>
		/// Kept serialized but hidden from the Unity Inspector.
		/// </summary>
		[HideInInspector]
		public bool showBuffer;
		public bool lockBufferSize = false;
		public int bufferIndex = -1;
		/// <summary>
		/// Default 0x0400 equals 1024.
		/// </summary>
		public float bufferSize = 0x0400;
	}
}
