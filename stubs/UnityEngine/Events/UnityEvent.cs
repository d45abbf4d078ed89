// Stands in for the Unity engine (UnityEngine.Events): events that hold their listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Listeners in the order they were added; the same one may be added more than once.
		[NonSerialized] private readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call != null)
				listeners.Add(call);
		}

		// Takes out every entry of the listener, as the engine does.
		protected void RemoveCall(Delegate call)
		{
			listeners.RemoveAll(d => d.Equals(call));
		}

		// A copy, so a listener may add or remove listeners while the event runs.
		protected List<Delegate> Calls()
		{
			return new List<Delegate>(listeners);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in Calls())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
