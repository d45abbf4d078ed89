// Stands in for the Unity engine (UnityEngine.AsyncOperation): a scene load (or an unload) that the frame loop
// carries out; yielding it waits until it is done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		// For a scene load: the scene, and whether it replaces the loaded scenes.
		internal string m_SceneName;
		internal bool m_Additive;

		internal AsyncOperation()
		{
		}

		// A held scene load stops at 0.9 until allowSceneActivation is set.
		public float progress { get { return m_Progress; } }

		public bool allowSceneActivation { get; set; } = true;
	}
}
