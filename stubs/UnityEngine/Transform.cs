// Stands in for the Unity engine (UnityEngine.Transform): a plain stand-in that lets the game's code run.
// Keeps the object tree and local position, rotation and scale; world values are worked out through the parents.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get
			{
				if (m_Parent == null)
					return m_LocalPosition;
				return m_Parent.rotation * Mul(m_Parent.LossyScale, m_LocalPosition) + m_Parent.position;
			}
			set
			{
				if (m_Parent == null)
					m_LocalPosition = value;
				else
					m_LocalPosition = Div(Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position), m_Parent.LossyScale);
			}
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		internal Vector3 LossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.LossyScale, m_LocalScale); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// With worldPositionStays the world position, rotation and scale are kept; the child goes last.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_Parent))
				return;
			// A transform cannot become a child of itself or of its own children.
			for (Transform t = parent; t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make " + name + " a child of " + parent.name + ": it would be its own parent.");
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = LossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			if (m_Parent != null)
				Player.RemoveRef(m_Parent.m_Children, this);
			m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = parent == null ? worldScale : Div(worldScale, parent.LossyScale);
			}
			Player.HierarchyActiveChanged(m_GameObject, wasActive);
		}

		// A child by name, or a path of names ("a/b"), among inactive children too.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// Moves along the object's own axes.
		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		private static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// A zero scale leaves that axis as it is instead of dividing by zero.
		private static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : a.x, b.y != 0f ? a.y / b.y : a.y, b.z != 0f ? a.z / b.z : a.z);
		}
	}
}
