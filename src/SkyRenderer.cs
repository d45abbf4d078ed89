/*
 * Colors a four-vertex mesh as a vertical gradient, with bottom color on vertices 0 and 2 and top
 * color on 1 and 3.
 */
using UnityEngine;

public class SkyRenderer : MonoBehaviour {
	public Color topColor;
	public Color bottomColor;

	public bool DebugMode = true;
	
	private Mesh mesh;
	
	void Awake () {
		MeshFilter filter = GetComponent<MeshFilter> ();
		mesh = filter.mesh;
		Color[] colors = new Color[]{ bottomColor, topColor, bottomColor, topColor };
		mesh.colors = colors;
	}

	void Update () {
		// While DebugMode is on, color changes made in the inspector apply every frame.
		if (DebugMode) {
			Color [] colors = new Color[]{ bottomColor, topColor, bottomColor, topColor };
			mesh.colors = colors;
		}
	}
}
