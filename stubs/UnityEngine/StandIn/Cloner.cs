// Part of the stand-in for the Unity engine (no Unity counterpart): Object.Instantiate. Copies the object tree
// with its components' serialized fields (for the engine's own components, their whole state); references into
// the copied tree point into the clone, others stay as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Copies a game object tree for Instantiate: CopyTree first makes every object and component
	/// and maps each original to its copy, then CopyFields fills the copies' fields through that
	/// map, so references into the tree land on the copies; messages wait until Activate.
	/// </summary>
	internal static class Cloner
	{
		private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		// What Unity's serializer keeps: for the engine's types every field not marked [NonSerialized]; for
		// scripts the public or [SerializeField] fields of a serializable type.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsStatic || f.IsLiteral)
				return false;
			if (IsEngineType(f.DeclaringType))
				return true;
			if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
				return false;
			return IsSerializableType(f.FieldType);
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsPointer)
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			if (IsEngineType(t))
				return true;
			return IsMarkedSerializable(t) && !t.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		private static bool IsMarkedSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.m_Name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.m_GameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone;
			Player.s_Suspend++;
			try
			{
				clone = CopyTree(source, null, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs)
					CopyFields(p.Key, p.Value, p.Key.GetType(), map);
				clone.m_Name = source.name + "(Clone)";
				if (position.HasValue)
				{
					clone.m_Transform.position = position.Value;
					clone.m_Transform.rotation = rotation.Value;
				}
			}
			finally
			{
				Player.s_Suspend--;
			}
			Player.Activate(clone);
			return go != null ? (Object)clone : (Object)map[comp];
		}

		private static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.m_Name, false, source.m_Transform is RectTransform);
			go.m_Tag = source.m_Tag;
			go.m_Layer = source.m_Layer;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_IsPlaceholder = source.m_IsPlaceholder;
			map[source] = go;
			map[source.m_Transform] = go.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(source.m_Transform, go.m_Transform));
			if (parent != null)
				Player.Attach(go, parent);
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Player.AttachComponent(go, copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.m_Transform.m_Children)
				CopyTree(child.m_GameObject, go, map, pairs);
			return go;
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (IsSerialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
				return null;
			object mapped;
			// A plain serializable object reached twice gives one shared copy here; Unity's
			// serializer keeps no such shared references and gives separate copies.
			if (map.TryGetValue(value, out mapped))
				return mapped;
			Type t = value.GetType();
			if (value is Object || value is string || value is Delegate || t.IsPrimitive || t.IsEnum)
				return value;
			// A struct is kept whole, every field included, where Unity copies only its serialized
			// fields.
			if (t.IsValueType)
				return value;
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				map[value] = copy;
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value is IDictionary)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (DictionaryEntry e in (IDictionary)value)
					copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return copy;
			}
			if (!IsEngineType(t) && !IsMarkedSerializable(t))
				return value;
			object obj = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			map[value] = obj;
			CopyFields(value, obj, t, map);
			return obj;
		}
	}
}
