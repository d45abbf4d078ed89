// Stands in for the Unity engine (UnityEngine.GameObject): a plain stand-in that lets the game's code run.
// A game object holds its components (the first is its Transform) and sits in the Transform tree.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal int m_Layer;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		// A blank stand-in for a prefab or scene object whose content is not written: GetComponent<T> adds a T.
		[NonSerialized] internal bool m_IsPlaceholder;
		// A prefab (an asset): not in the scene, its scripts get no messages until it is instantiated.
		[NonSerialized] internal bool m_IsAsset;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			Player.InitGameObject(this, false, false);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		// For the stand-in: a placeholder or an asset, with a RectTransform (UI content is the usual kind).
		internal GameObject(string name, bool asset, bool rectTransform)
		{
			m_Name = name;
			Player.InitGameObject(this, asset, rectTransform);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy { get { return !m_IsAsset && ActiveChain; } }

		internal bool ActiveChain
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				}
				return true;
			}
		}

		// Sends OnEnable/OnDisable (and Awake on first activation) below this object, as Unity does.
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			Player.HierarchyActiveChanged(this, wasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Player.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			if (m_IsPlaceholder && Player.CanAdd(type))
				return AddComponent(type);
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		internal Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found, true);
			if (found.Count > 0)
				return found[0];
			if (m_IsPlaceholder && (includeInactive || ActiveChain) && Player.CanAdd(type))
				return AddComponent(type);
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(typeof(T), includeInactive, found, false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		// Depth first from this object; inactive objects are skipped unless asked for.
		private bool Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
		{
			if (!includeInactive && !ActiveChain)
				return false;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					found.Add(c);
					if (firstOnly)
						return true;
				}
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.Collect(type, includeInactive, found, firstOnly) && firstOnly)
					return true;
			}
			return false;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		// To this object and every active object below it.
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
				return false;
			bool received = Messages.Send(this, methodName, parameter);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				received |= child.m_GameObject.Broadcast(methodName, parameter);
			return received;
		}

		// By name, or by path ("a/b"; a leading '/' names a root object). Active objects only.
		public static GameObject Find(string name)
		{
			return Player.FindGameObject(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Player.LiveGameObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}
	}
}
