// Stands in for the Unity engine (UnityEngine.Coroutine): what StartCoroutine returns; yielding it waits
// until that coroutine has finished.
namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_Done;

		internal Coroutine()
		{
		}
	}
}
