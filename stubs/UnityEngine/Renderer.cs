// Stands in for the Unity engine (UnityEngine.Renderer, MeshRenderer, SpriteRenderer, MeshFilter): renderers keep
// their settings and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Sorting layers by name, numbered as they are first named; "Default" is 0.
		private static readonly List<string> sortingLayers = new List<string> { "Default" };

		private Material m_SharedMaterial;
		[System.NonSerialized] private bool ownsMaterial;
		private string m_SortingLayerName = "Default";

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set
			{
				m_SortingLayerName = value ?? string.Empty;
				if (m_SortingLayerName.Length > 0 && !sortingLayers.Contains(m_SortingLayerName))
					sortingLayers.Add(m_SortingLayerName);
			}
		}

		public int sortingLayerID
		{
			get { return sortingLayers.IndexOf(m_SortingLayerName); }
			set { m_SortingLayerName = value >= 0 && value < sortingLayers.Count ? sortingLayers[value] : string.Empty; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set
			{
				m_SharedMaterial = value;
				ownsMaterial = false;
			}
		}

		// The renderer's own copy of its material, made the first time it is asked for.
		public Material material
		{
			get
			{
				if (!ownsMaterial)
				{
					m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
					ownsMaterial = true;
				}
				return m_SharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
					sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
