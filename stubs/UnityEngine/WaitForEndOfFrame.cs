// Stands in for the Unity engine (UnityEngine.WaitForEndOfFrame): waits until the end of the current frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
