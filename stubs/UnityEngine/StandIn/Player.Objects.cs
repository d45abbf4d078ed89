// Part of the stand-in for the Unity engine (no Unity counterpart): the live objects of the loaded scenes,
// adding components, activation (Awake, OnEnable, OnDisable) and destruction (OnDestroy), as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static partial class Player
	{
		// Game objects of the loaded scenes (prefabs not), and their components, in the order they came.
		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
		// While above zero, objects are being built (a scene, a clone, placeholders): no messages yet.
		internal static int s_Suspend;
		// While a scene is built, placeholders wait until its Setup calls have set what they set.
		private static List<Component> s_DeferredFill;

		internal static void InitGameObject(GameObject go, bool asset, bool rectTransform)
		{
			go.m_IsAsset = asset;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.m_GameObject = go;
			go.m_Components.Add(t);
			go.m_Transform = t;
			if (!asset)
				s_Objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			return s_Objects.ToArray();
		}

		// Puts child under parent without moving it (for objects being built).
		internal static void Attach(GameObject child, GameObject parent)
		{
			child.m_Transform.m_Parent = parent.m_Transform;
			parent.m_Transform.m_Children.Add(child.m_Transform);
		}

		internal static void AttachComponent(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (!go.m_IsAsset)
				s_Components.Add(c);
		}

		// Removes by reference: a destroyed object equals null, and so every other destroyed one, under Equals.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(Component);
		}

		// A new script gets its RequireComponent companions and, for its empty inspector fields, placeholders;
		// then Awake and OnEnable at once if the object is active.
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
					ReplaceWithRectTransform(go);
				return go.m_Transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(go, c);
			s_Suspend++;
			try
			{
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					if (rc.m_Required != null && FindOwn(go, rc.m_Required) == null)
						AddComponent(go, rc.m_Required);
				}
				if (s_DeferredFill != null)
					s_DeferredFill.Add(c);
				else
					Placeholders.Fill(c);
			}
			finally
			{
				s_Suspend--;
			}
			if (s_Suspend == 0)
				Activate(go);
			return c;
		}

		private static Component FindOwn(GameObject go, Type type)
		{
			foreach (Component c in go.m_Components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		// Unity gives UI objects a RectTransform in place of the Transform.
		private static void ReplaceWithRectTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent;
			rt.m_Children = old.m_Children;
			foreach (Transform child in rt.m_Children)
				child.m_Parent = rt;
			if (old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.FindIndex(t => ReferenceEquals(t, old))] = rt;
			}
			go.m_Components[0] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
		}

		// Awake (first time only) and OnEnable for the scripts of an object that is active, and below it.
		internal static void Activate(GameObject go)
		{
			if (s_Suspend > 0 || !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform)
					continue;
				if (!c.m_Awoken)
				{
					c.m_Awoken = true;
					Messages.Call(c, "Awake");
				}
				Behaviour b = c as Behaviour;
				if (!c.m_Destroyed && !c.m_EnableSent && (b == null || b.enabled) && go.activeInHierarchy)
				{
					c.m_EnableSent = true;
					Messages.Call(c, "OnEnable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Activate(child.m_GameObject);
		}

		// OnDisable for the scripts of an object that went inactive, and below it; their coroutines stop.
		private static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_EnableSent)
				{
					c.m_EnableSent = false;
					Messages.Call(c, "OnDisable");
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					StopRoutines(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
					Deactivate(child.m_GameObject);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (!wasActive && now)
				Activate(go);
			else if (wasActive && !now && s_Suspend == 0)
				Deactivate(go);
		}

		internal static void UpdateEnabledState(Behaviour b)
		{
			if (s_Suspend > 0 || b.m_Destroyed || !b.m_Awoken || !b.m_GameObject.activeInHierarchy)
				return;
			if (b.enabled && !b.m_EnableSent)
			{
				b.m_EnableSent = true;
				Messages.Call(b, "OnEnable");
			}
			else if (!b.enabled && b.m_EnableSent)
			{
				b.m_EnableSent = false;
				Messages.Call(b, "OnDisable");
			}
		}

		// ---- Destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + delay));
		}

		private static void RunDestroys()
		{
			// One pass in order: a destroy asked for during another is added at the end and reached in this pass.
			for (int i = 0; i < s_PendingDestroys.Count;)
			{
				KeyValuePair<Object, float> p = s_PendingDestroys[i];
				if (p.Value > Time.s_Time)
				{
					i++;
					continue;
				}
				s_PendingDestroys.RemoveAt(i);
				DestroyNow(p.Key);
			}
		}

		// OnDisable, then OnDestroy (for scripts that were awake); the object then counts as null.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
					Deactivate(go);
				DestroyTree(go);
				Transform parent = go.m_Transform.m_Parent;
				if (parent != null)
					RemoveRef(parent.m_Children, go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			else if (c != null)
			{
				if (c is Transform)
					return;
				if (c.m_EnableSent)
				{
					c.m_EnableSent = false;
					Messages.Call(c, "OnDisable");
				}
				DestroyComponent(c);
				RemoveRef(c.m_GameObject.m_Components, c);
			}
			else
			{
				if (obj is ScriptableObject)
				{
					Messages.Call(obj, "OnDisable");
					Messages.Call(obj, "OnDestroy");
				}
				obj.m_Destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				DestroyComponent(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				DestroyTree(child.m_GameObject);
			go.m_Destroyed = true;
			RemoveRef(s_Objects, go);
		}

		// OnDestroy (for a script that was awake and is not gone yet); the component then counts as null and its
		// coroutines stop.
		private static void DestroyComponent(Component c)
		{
			if (c.m_Awoken && !c.m_Destroyed && !(c is Transform))
				Messages.Call(c, "OnDestroy");
			c.m_Destroyed = true;
			RemoveRef(s_Components, c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				StopRoutines(mb);
		}

		// ---- Finding ----

		internal static Object[] FindLiveObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		// By name, or by path ("a/b"; a leading '/' names a root object). Active objects only.
		internal static GameObject FindGameObject(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i > 0 && t.m_Parent != null && t.m_Parent.m_GameObject.name == parts[i - 1])
				{
					t = t.m_Parent;
					i--;
				}
				if (i == 0 && (!rooted || t.m_Parent == null))
					return go;
			}
			return null;
		}
	}
}
