// Stands in for the Unity engine (UnityEngine.Object): a plain stand-in that lets the game's code run.
// A destroyed object compares equal to null, as the game's code relies on.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] private static int s_NextId;
		[NonSerialized] internal int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal string m_Name;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		// A copy of an asset (not a game object or component) as a new object.
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
			copy.m_Destroyed = false;
			return copy;
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Removed at the end of the frame (or after t seconds of game time), as Unity does.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Player.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			Player.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				go.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] found = FindObjectsOfType(typeof(T));
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		// Objects of active game objects in the loaded scenes (never prefabs that are not instantiated).
		public static Object[] FindObjectsOfType(Type type)
		{
			return Player.FindLiveObjects(type);
		}
	}
}
