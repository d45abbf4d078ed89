// Stands in for the Unity engine (UnityEngine.Canvas, UnityEngine.CanvasRenderer): canvases keep their settings and draw nothing.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class CanvasRenderer : Component
	{
	}
}
