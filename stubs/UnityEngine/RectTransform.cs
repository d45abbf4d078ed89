// Stands in for the Unity engine (UnityEngine.RectTransform): a plain stand-in that lets the game's code run.
// Anchors, pivot and size in the parent's rectangle; anchoredPosition is the local position seen from the anchors.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 anchor = AnchorReference();
				return new Vector2(m_LocalPosition.x - anchor.x, m_LocalPosition.y - anchor.y);
			}
			set
			{
				Vector2 anchor = AnchorReference();
				m_LocalPosition = new Vector3(value.x + anchor.x, value.y + anchor.y, m_LocalPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 p = anchoredPosition;
				return new Vector3(p.x, p.y, m_LocalPosition.z);
			}
			set
			{
				anchoredPosition = new Vector2(value.x, value.y);
				m_LocalPosition.z = value.z;
			}
		}

		// The lower left corner relative to the anchors.
		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(m_SizeDelta.x * m_Pivot.x, m_SizeDelta.y * m_Pivot.y); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				anchoredPosition += new Vector2(offset.x * (1f - m_Pivot.x), offset.y * (1f - m_Pivot.y));
			}
		}

		// The upper right corner relative to the anchors.
		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(m_SizeDelta.x * (1f - m_Pivot.x), m_SizeDelta.y * (1f - m_Pivot.y)); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				anchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
			}
		}

		// In local space, relative to the pivot.
		public Rect rect
		{
			get
			{
				Vector2 size = Size;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		internal Vector2 Size
		{
			get
			{
				Vector2 parentSize = ParentRect.HasValue ? new Vector2(ParentRect.Value.width, ParentRect.Value.height) : Vector2.zero;
				return new Vector2(parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
					parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
			}
		}

		private Rect? ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p != null ? p.rect : (Rect?)null;
			}
		}

		// The point in the parent's space that anchoredPosition is measured from.
		private Vector2 AnchorReference()
		{
			if (!ParentRect.HasValue)
				return Vector2.zero;
			Rect r = ParentRect.Value;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}
	}
}
