// Stands in for the Unity engine (UnityEngine.UI.ScrollRect): keeps its content, scroll position and velocity; no one
// drags here, so it moves only when the game sets it.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private RectTransform m_Content;
		[NonSerialized] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		[NonSerialized] private Vector2 m_Velocity;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		// 0 is the left or bottom end, 1 the right or top end.
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { m_NormalizedPosition = value; }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { m_NormalizedPosition.x = value; }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { m_NormalizedPosition.y = value; }
		}
	}
}
