// Part of the stand-in for the Unity engine (no Unity counterpart): stepping coroutines and Invoke calls in
// the frame, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static partial class Player
	{
		private static readonly List<Routine> s_Routines = new List<Routine>();
		private static readonly List<Invocation> s_Invokes = new List<Invocation>();

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			if (body == null)
				throw new ArgumentNullException("routine");
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { Owner = owner, Body = body, Handle = new Coroutine() };
			s_Routines.Add(r);
			Step(r);
			return r.Handle;
		}

		internal static void StopRoutines(MonoBehaviour owner)
		{
			foreach (Routine r in s_Routines.ToArray())
			{
				if (r.Owner == (object)owner)
				{
					r.Dead = true;
					s_Routines.Remove(r);
				}
			}
		}

		// Runs the routine to its next yield and notes what it waits for.
		private static void Step(Routine r)
		{
			r.SteppedInFrame = FrameCount;
			bool more;
			try
			{
				more = r.Body.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				r.Dead = true;
				r.Handle.m_Done = true;
				s_Routines.Remove(r);
				return;
			}
			object y = r.Body.Current;
			r.Wait = null;
			r.EndOfFrame = false;
			if (y is WaitForSeconds)
			{
				r.Wait = y;
				r.ResumeAt = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
				r.EndOfFrame = true;
			else if (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction)
				r.Wait = y;
			else if (y is IEnumerator)
				r.Wait = StartRoutine(r.Owner, (IEnumerator)y);
		}

		private static bool Ready(Routine r)
		{
			object w = r.Wait;
			if (w == null)
				return true;
			if (w is WaitForSeconds)
				return Time.s_Time >= r.ResumeAt;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).m_IsDone;
			return !((CustomYieldInstruction)w).keepWaiting;
		}

		// After Update: each routine whose wait is over goes on (one started or stepped this frame waits for
		// the next). At the end of the frame: those waiting for it.
		private static void StepRoutines(bool endOfFrame)
		{
			foreach (Routine r in s_Routines.ToArray())
			{
				if (r.Dead)
					continue;
				if (r.Owner.m_Destroyed || !r.Owner.m_GameObject.activeInHierarchy)
				{
					r.Dead = true;
					s_Routines.Remove(r);
					continue;
				}
				if (endOfFrame)
				{
					if (r.EndOfFrame)
						Step(r);
				}
				else if (!r.EndOfFrame && r.SteppedInFrame != FrameCount && Ready(r))
					Step(r);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_Invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.s_Time + delay, Rate = rate });
		}

		// A null name cancels all of the owner's.
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.Owner == (object)owner && (method == null || inv.Method == method))
				{
					inv.Dead = true;
					s_Invokes.Remove(inv);
				}
			}
		}

		private static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.Dead)
					continue;
				if (inv.Owner.m_Destroyed)
				{
					s_Invokes.Remove(inv);
					continue;
				}
				if (inv.At > Time.s_Time || !inv.Owner.m_GameObject.activeInHierarchy)
					continue;
				if (inv.Rate > 0f)
					inv.At += inv.Rate;
				else
				{
					inv.Dead = true;
					s_Invokes.Remove(inv);
				}
				if (!Messages.Call(inv.Owner, inv.Method))
					Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
			}
		}
	}
}
