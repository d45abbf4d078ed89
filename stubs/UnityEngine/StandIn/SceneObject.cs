// Part of the stand-in for the Unity engine (no Unity counterpart): one object of a scene in the start's scene
// table, since the scenes themselves are not here: its name, tag, layer, components and children.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public sealed class SceneObject
	{
		public string Name;
		public string Tag = "Untagged";
		public int Layer;
		public bool Active = true;
		// Stands for scene content that is not written: GetComponent<T> on it adds a T (see Placeholders).
		public bool Placeholder = true;
		// A prefab the scene's objects refer to (an object a script instantiates), kept outside the scene: its
		// scripts get no messages until it is instantiated. Its children are prefab content too.
		public bool Asset;
		public readonly List<Type> Components = new List<Type>();
		public readonly List<SceneObject> Children = new List<SceneObject>();
		// Runs once the whole scene is built and before any Awake, to set what the scene file would hold
		// (references between the scene's objects, say); the fields it leaves empty then get placeholders.
		public Action<GameObject> Setup;
		// Runs after the placeholders are filled and before any Awake: the inspector values the scene file would
		// give to objects that only placeholders stand for (a list's row count, say).
		public Action<GameObject> Filled;

		public SceneObject(string name, params Type[] components)
		{
			Name = name;
			Components.AddRange(components);
		}

		public SceneObject With(params SceneObject[] children)
		{
			Children.AddRange(children);
			return this;
		}
	}
}
