// Stands in for the Unity engine: blank art objects (UnityEngine.AudioClip, Font, CharacterInfo, Motion, AnimationClip,
// RuntimeAnimatorController, AssetBundle). They keep what is set on them and play or show nothing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// A blank clip holds no samples.
		internal float length { get { return 0f; } }
	}

	public struct CharacterInfo
	{
	}

	public class Font : Object
	{
		private Material m_Material;

		public CharacterInfo[] characterInfo { get; set; }

		public Material material
		{
			get
			{
				if (m_Material == null)
					m_Material = new Material();
				return m_Material;
			}
		}
	}

	public class Motion : Object
	{
	}

	// A clip's length and the events it sends (to the scripts on the animated object, by name, as it plays past
	// their time); the start's scene table gives them (UnityEngine.StandIn.Clips), as the clip files are not here.
	public class AnimationClip : Motion
	{
		internal float m_Length;
		internal (float time, string function)[] m_Events = new (float, string)[0];

		// Sends the events from `from` (included) up to `to` (all that are left once `to` reaches the clip's end) to
		// the target's scripts, while the play goes on; false when an event stopped or replaced that play.
		internal bool SendEvents(GameObject target, float from, float to, System.Func<bool> playing)
		{
			bool ended = to >= m_Length;
			foreach (var e in m_Events)
			{
				if (e.time >= from && (ended || e.time < to))
					StandIn.Messages.Send(target, e.function, null);
				if (!playing())
					return false;
			}
			return true;
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	// A downloaded bundle. The engine's bundle format cannot be read here, so a bundle holds no assets: the game
	// finds none in it and loads from its own resources instead.
	public class AssetBundle : Object
	{
		public bool Contains(string name)
		{
			return false;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return null;
		}

		// It holds nothing, so nothing loaded from it is left to destroy.
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
