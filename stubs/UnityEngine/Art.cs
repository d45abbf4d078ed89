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
		public int index;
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

	public class AnimationClip : Motion
	{
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AssetBundle : Object
	{
	}
}
