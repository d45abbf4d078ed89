// Stands in for the Unity engine (UnityEngine.Mesh): keeps the geometry set on it; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private int[] m_Triangles = new int[0];
		private Bounds m_Bounds;

		// Each read gives a copy, and each write takes one, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { SetTriangles(value, 0); }
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
		}

		// One sub-mesh only: the game builds each mesh with sub-mesh 0.
		public void SetTriangles(int[] triangles, int submesh)
		{
			int[] copy = triangles != null ? (int[])triangles.Clone() : new int[0];
			foreach (int index in copy)
			{
				if (index < 0 || index >= m_Vertices.Length)
					throw new ArgumentException("Mesh.triangles: some indices are referencing out of bounds vertices.");
			}
			m_Triangles = copy;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Normals serve lighting, and GPU hints serve drawing: neither happens here.
		public void RecalculateNormals()
		{
		}

		public void MarkDynamic()
		{
		}

		public void Optimize()
		{
		}
	}
}
