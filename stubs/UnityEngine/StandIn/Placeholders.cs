// Part of the stand-in for the Unity engine (no Unity counterpart): the inspector is not here, so when a script
// is added its empty serialized fields get blank stand-ins: a child object carrying the component (or, for a
// field named as a prefab, a prefab outside the scene), blank art (and the engine's other assets), and the empty
// strings, arrays, lists and serializable objects that loading a scene gives. Fields the inspector does not show
// ([HideInInspector], [NonSerialized], non-public without [SerializeField]) get no object. Placeholders nest to a
// small depth. A script's content object that it shows and hides (a dialog's or a list row's parentObject,
// baseObject, _baseObject) holds the script's other placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		private const int MaxDepth = 4;
		private const int MaxPlainDepth = 3;
		private static int s_Depth;

		internal static void Fill(Component c)
		{
			if (Cloner.IsEngineType(c.GetType()) || s_Depth >= MaxDepth)
				return;
			s_Depth++;
			try
			{
				FieldInfo content = ContentField(c.GetType());
				if (content != null && content.GetValue(c) == null)
					content.SetValue(c, NewObject(content.Name, c.m_GameObject));
				FillFields(c, c.GetType(), content != null ? (GameObject)content.GetValue(c) : c.m_GameObject, 0);
			}
			finally
			{
				s_Depth--;
			}
		}

		private static FieldInfo ContentField(Type type)
		{
			for (Type t = type; t != null && !Cloner.IsEngineType(t); t = t.BaseType)
			{
				foreach (string name in new[] { "parentObject", "baseObject", "_baseObject" })
				{
					FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f != null && f.FieldType == typeof(GameObject) && Cloner.IsSerialized(f))
						return f;
				}
			}
			return null;
		}

		private static void FillFields(object target, Type type, GameObject owner, int plainDepth)
		{
			for (Type t = type; t != null && !Cloner.IsEngineType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Cloner.IsSerialized(f) || f.GetValue(target) != null)
						continue;
					// A hidden field is still loaded (its blank value comes), but no inspector sets its object.
					if (f.IsDefined(typeof(HideInInspector), false) && typeof(Object).IsAssignableFrom(f.FieldType))
						continue;
					object blank = Blank(f.FieldType, f.Name, owner, plainDepth);
					if (blank != null)
						f.SetValue(target, blank);
				}
			}
		}

		private static object Blank(Type type, string name, GameObject owner, int plainDepth)
		{
			if (type == typeof(string))
				return "";
			if (type == typeof(GameObject))
				return NewObject(name, owner);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (!Player.CanAdd(type) && !typeof(Transform).IsAssignableFrom(type))
					return null;
				return NewObject(name, owner).GetComponent(type);
			}
			if (IsArt(type))
				return BlankArt(type, name);
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && Cloner.IsSerializableType(type) && plainDepth < MaxPlainDepth
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object plain = Activator.CreateInstance(type, true);
				FillFields(plain, type, owner, plainDepth + 1);
				return plain;
			}
			return null;
		}

		// A child of the owner, or a prefab outside the scene when the field is named as one.
		private static GameObject NewObject(string name, GameObject owner)
		{
			bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			GameObject go = new GameObject(name, prefab || owner.m_IsAsset, true);
			go.m_IsPlaceholder = true;
			if (!prefab)
				Player.Attach(go, owner);
			return go;
		}

		// The engine's assets (Sprite, Texture2D, Material, AudioClip, Font, Mesh, AudioMixer, ...), not scene objects.
		internal static bool IsArt(Type type)
		{
			if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
				return true;
			return typeof(Object).IsAssignableFrom(type) && Cloner.IsEngineType(type) && !type.IsAbstract
				&& type != typeof(Object) && type != typeof(ScriptableObject) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
				&& type.GetConstructor(Type.EmptyTypes) != null;
		}

		internal static Object BlankArt(Type type, string name)
		{
			Object art;
			if (type == typeof(Sprite))
				art = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D) || type == typeof(Texture))
				art = new Texture2D(2, 2);
			else
				art = (Object)Activator.CreateInstance(type);
			art.m_Name = name;
			return art;
		}
	}
}
