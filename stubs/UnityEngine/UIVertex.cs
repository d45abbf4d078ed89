// Stands in for the Unity engine (UnityEngine.UIVertex): one corner of a UI mesh.
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;

		// A white vertex at the origin, the start the game fills in.
		public static UIVertex simpleVert
		{
			get
			{
				UIVertex v = new UIVertex();
				v.position = Vector3.zero;
				v.color = new Color32(255, 255, 255, 255);
				v.uv0 = Vector2.zero;
				return v;
			}
		}
	}
}
