// Stands in for the Unity engine (UnityEngine.MonoBehaviour): a plain stand-in that lets the game's code run.
// Coroutines and Invoke calls are kept and stepped by UnityEngine.StandIn.Player, the frame loop.
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Runs the routine up to its first yield now; the frame loop steps it on.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartRoutine(this, routine);
		}

		// Unity stops here only the coroutines that were started by name (StartCoroutine(string));
		// the code starts none so, so there is nothing to stop.
		public void StopCoroutine(string methodName)
		{
		}

		public void Invoke(string methodName, float time)
		{
			Player.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Player.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			Player.CancelInvokes(this, methodName);
		}
	}
}
