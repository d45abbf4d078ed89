// Part of the stand-in for the Unity engine (no Unity counterpart): calls a script's messages (Awake, Start,
// Update, ...) and SendMessage/Invoke targets by name through reflection, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived method of that name taking argCount parameters, private ones included.
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(key, out found))
					return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
					{
						found = m;
						break;
					}
				}
			}
			lock (s_Cache)
				s_Cache[key] = found;
			return found;
		}

		// Calls the message if the script has it; an exception is logged and the frame goes on, as in Unity.
		// A message written as a coroutine (IEnumerator Start) is started as one.
		internal static bool Call(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null)
				return false;
			Invoke(target, m, null);
			return true;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour owner = target as MonoBehaviour;
			if (routine != null && owner != null && m.ReturnType == typeof(IEnumerator))
				return owner.StartCoroutine(routine);
			return result;
		}

		// SendMessage: every script on the object that has the method; it takes the value or no argument.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform)
					continue;
				MethodInfo with = Find(c.GetType(), name, 1);
				MethodInfo without = Find(c.GetType(), name, 0);
				if (with != null && (value != null || without == null))
					Invoke(c, with, new object[] { value });
				else if (without != null)
					Invoke(c, without, null);
				else
					continue;
				received = true;
			}
			return received;
		}
	}
}
