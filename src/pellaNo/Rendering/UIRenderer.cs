using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.Rendering
{
	/// <summary>
	/// Draws a FlashScene placed on a canvas: the scene hands it its vertices, four to a sprite
	/// quad, and its atlas texture, then marks it dirty; the canvas update rebuilds the mesh from
	/// them.
	/// </summary>
	public class UIRenderer : MaskableGraphic
	{
		private UIVertex[] vertices = new UIVertex[0];
		private Texture texture;

		/// <summary>
		/// The vertex array itself, not a copy, so the scene can change the vertices in place
		/// before it marks them dirty.
		/// </summary>
		public UIVertex[] Vertices
		{
			get { return vertices; }
			set { vertices = value ?? new UIVertex[0]; }
		}

		public Texture Texture
		{
			get { return texture; }
			set { texture = value; }
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			UIVertex[] quad = new UIVertex[4];
			for (int i = 0; i + 3 < vertices.Length; i += 4)
			{
				quad[0] = vertices[i];
				quad[1] = vertices[i + 1];
				quad[2] = vertices[i + 2];
				quad[3] = vertices[i + 3];
				vh.AddUIVertexQuad(quad);
			}
		}
	}
}
