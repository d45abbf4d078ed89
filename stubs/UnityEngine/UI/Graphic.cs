// Stands in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper): UI graphics keep their colour
// and, once marked dirty, rebuild their mesh when the canvases update (UnityEngine.StandIn.CanvasUpdate); nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> vertices = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public int currentVertCount { get { return vertices.Count; } }

		public void Clear()
		{
			vertices.Clear();
			indices.Clear();
		}

		public void AddVert(UIVertex v)
		{
			vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices.Add(idx0);
			indices.Add(idx1);
			indices.Add(idx2);
		}

		// Four corners in order, as two triangles.
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = currentVertCount;
			for (int i = 0; i < 4; i++)
				AddVert(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static readonly List<Graphic> dirtyGraphics = new List<Graphic>();

		[SerializeField] private Color m_Color = Color.white;
		[System.NonSerialized] private bool verticesDirty;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetVerticesDirty()
		{
			verticesDirty = true;
			Register();
		}

		public virtual void SetMaterialDirty()
		{
			Register();
		}

		public virtual void SetNativeSize()
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		private void Register()
		{
			if (!dirtyGraphics.Contains(this))
				dirtyGraphics.Add(this);
		}

		// The default mesh: one quad of the graphic's colour over its rectangle.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			RectTransform rt = rectTransform;
			if (rt == null)
				return;
			Rect r = rt.rect;
			Color32 c = color;
			UIVertex[] quad = new UIVertex[4];
			Vector3[] corners = {
				new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin)
			};
			Vector2[] uvs = { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
			for (int i = 0; i < 4; i++)
			{
				quad[i] = UIVertex.simpleVert;
				quad[i].position = corners[i];
				quad[i].color = c;
				quad[i].uv0 = uvs[i];
			}
			vh.AddUIVertexQuad(quad);
		}

		internal void Rebuild()
		{
			if (verticesDirty)
				OnPopulateMesh(new VertexHelper());
			verticesDirty = false;
		}

		// Rebuilds the dirty graphics that are showing; the others wait until they show.
		internal static void RebuildDirty()
		{
			foreach (Graphic g in dirtyGraphics.ToArray())
			{
				if (!g)
				{
					dirtyGraphics.Remove(g);
					continue;
				}
				if (!g.IsActive())
					continue;
				dirtyGraphics.Remove(g);
				g.Rebuild();
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}

namespace UnityEngine.StandIn
{
	// What the engine does before it draws the canvases: the UI graphics marked dirty rebuild their meshes.
	// The frame loop calls Update once each frame, after LateUpdate.
	public static class CanvasUpdate
	{
		public static void Update()
		{
			UnityEngine.UI.Graphic.RebuildDirty();
		}
	}
}
