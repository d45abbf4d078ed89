using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// The sprites of a FlashScene lying between two marker depths (low and high, negated
	/// depths; high -1 marks the open band above the last marker). They are drawn on a child
	/// object of their own so that objects on the markers sort between the bands. The arrays hold
	/// one quad per frame in the band; vIndex and numSpritesDrawn are the write cursor of a draw.
	/// </summary>
	public class SubMesh
	{
		public float low;
		public float high;
		public int numFrames;

		public GameObject sortedObject;

		public Vector3[] verts;
		public Vector2[] uvs;
		public Color[] cols;
		public int[] tris;

		public int vIndex;
		public int numSpritesDrawn;

		public SubMesh(float low, float high)
		{
			this.low = low;
			this.high = high;
		}

		/// <summary>
		/// Puts the frame in this band; index is this band's place in the scene's band list.
		/// </summary>
		public void AddSceneFrame(SSceneFrame frame, int index)
		{
			frame.submeshIndex = index;
			++numFrames;
		}
	}
}
