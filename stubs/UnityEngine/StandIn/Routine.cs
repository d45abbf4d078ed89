// Part of the stand-in for the Unity engine (no Unity counterpart): a running coroutine and a pending
// Invoke/InvokeRepeating call, as the frame loop (Player) keeps them.
using System.Collections;

namespace UnityEngine.StandIn
{
	internal sealed class Routine
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Body;
		internal Coroutine Handle;
		// What it waits for: null (the next frame), WaitForSeconds, Coroutine, AsyncOperation or CustomYieldInstruction.
		internal object Wait;
		internal float ResumeAt;
		internal bool EndOfFrame;
		internal int SteppedInFrame;
		internal bool Dead;
	}

	internal sealed class Invocation
	{
		internal MonoBehaviour Owner;
		internal string Method;
		internal float At;
		internal float Rate;
		internal bool Dead;
	}
}
