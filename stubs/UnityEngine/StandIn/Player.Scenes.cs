// Part of the stand-in for the Unity engine (no Unity counterpart): the scene table and scene loads. The start
// registers each scene's root objects; Application.LoadLevel* build them at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static partial class Player
	{
		private static readonly Dictionary<string, SceneObject[]> s_Scenes = new Dictionary<string, SceneObject[]>();
		// Loads in the order asked; one held by allowSceneActivation = false holds those after it, as in Unity.
		private static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();

		// The scenes in the build, in the order registered (the first is the one the game starts with).
		internal static readonly List<string> SceneNames = new List<string>();

		public static void RegisterScene(string sceneName, params SceneObject[] roots)
		{
			if (!s_Scenes.ContainsKey(sceneName))
				SceneNames.Add(sceneName);
			s_Scenes[sceneName] = roots;
		}

		// Loads now (the start's first scene): a whole load first destroys what DontDestroyOnLoad does not keep.
		public static bool LoadScene(string sceneName, bool additive = false)
		{
			SceneObject[] roots;
			if (!s_Scenes.TryGetValue(sceneName, out roots))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in the scene table.");
				return false;
			}
			if (!additive)
			{
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
						DestroyNow(go);
				}
				LoadedLevelName = sceneName;
			}
			List<KeyValuePair<SceneObject, GameObject>> built = new List<KeyValuePair<SceneObject, GameObject>>();
			List<GameObject> rootObjects = new List<GameObject>();
			s_Suspend++;
			s_DeferredFill = new List<Component>();
			try
			{
				foreach (SceneObject so in roots)
					rootObjects.Add(Build(so, null, built));
				foreach (KeyValuePair<SceneObject, GameObject> p in built)
				{
					if (p.Key.Setup != null)
						p.Key.Setup(p.Value);
				}
				List<Component> added = s_DeferredFill;
				s_DeferredFill = null;
				foreach (Component c in added)
					Placeholders.Fill(c);
				foreach (KeyValuePair<SceneObject, GameObject> p in built)
				{
					if (p.Key.Filled != null)
						p.Key.Filled(p.Value);
				}
			}
			finally
			{
				s_DeferredFill = null;
				s_Suspend--;
			}
			foreach (GameObject go in rootObjects)
				Activate(go);
			return true;
		}

		private static GameObject Build(SceneObject so, GameObject parent, List<KeyValuePair<SceneObject, GameObject>> built)
		{
			GameObject go = new GameObject(so.Name, so.Asset || (parent != null && parent.m_IsAsset), true);
			go.m_IsPlaceholder = so.Placeholder;
			go.m_Tag = so.Tag;
			go.m_Layer = so.Layer;
			go.m_ActiveSelf = so.Active;
			if (parent != null)
				Attach(go, parent);
			foreach (System.Type t in so.Components)
				go.AddComponent(t);
			foreach (SceneObject child in so.Children)
				Build(child, go, built);
			built.Add(new KeyValuePair<SceneObject, GameObject>(so, go));
			return go;
		}

		// Application.LoadLevel*: carried out at the end of the frame. Null (and an error) for a scene not in the table.
		internal static AsyncOperation RequestLoad(string sceneName, bool additive)
		{
			if (!s_Scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in the scene table.");
				return null;
			}
			AsyncOperation op = new AsyncOperation { m_SceneName = sceneName, m_Additive = additive };
			s_Loads.Add(op);
			return op;
		}

		private static void RunLoads()
		{
			while (s_Loads.Count > 0)
			{
				AsyncOperation op = s_Loads[0];
				op.m_Progress = 0.9f;
				if (!op.allowSceneActivation)
					break;
				s_Loads.RemoveAt(0);
				LoadScene(op.m_SceneName, op.m_Additive);
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
		}
	}
}
