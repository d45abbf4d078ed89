using System;
using System.Collections.Generic;
using System.Reflection;

namespace pellaNo
{
	/// <summary>
	/// Keeps the callbacks of one object, keyed by the int value of the event enum (so the values
	/// must be unique across event types, see IGtEventHandler). Raise calls every callback of the
	/// event's type in the order they were added. A callback added with user data gets the event
	/// with that user data; one added without gets the event's own.
	/// </summary>
	public class gtEventHandler
	{
		public delegate void CallbackFunction(gtEvent pEvent);

		private class SCallback
		{
			public CallbackFunction func;
			public object userData;
		}

		private Dictionary<int, List<SCallback>> callbacks = new Dictionary<int, List<SCallback>>();

		/// <summary>
		/// With unique set, a function already added for this type is not added a second time.
		/// </summary>
		public void AddCallback(Enum type, CallbackFunction func, object userData, bool unique)
		{
			if (func == null)
			{
				return;
			}

			int key = Convert.ToInt32(type);
			List<SCallback> list;
			if (!callbacks.TryGetValue(key, out list))
			{
				list = new List<SCallback>();
				callbacks.Add(key, list);
			}

			if (unique)
			{
				for (int i = 0; i < list.Count; ++i)
				{
					if (list[i].func == func)
					{
						return;
					}
				}
			}

			SCallback callback = new SCallback();
			callback.func = func;
			callback.userData = userData;
			list.Add(callback);
		}

		/// <summary>
		/// The method takes one gtEvent. A static method is called as it is; an instance method is
		/// called on the user data.
		/// </summary>
		public void AddCallback(Enum type, MethodInfo method, object userData)
		{
			CallbackFunction func = method.IsStatic
				? (CallbackFunction)Delegate.CreateDelegate(typeof(CallbackFunction), method)
				: (CallbackFunction)Delegate.CreateDelegate(typeof(CallbackFunction), userData, method);
			AddCallback(type, func, userData, true);
		}

		public void RemoveCallbacks(Enum type)
		{
			callbacks.Remove(Convert.ToInt32(type));
		}

		public void RemoveCallbacks(Enum type, CallbackFunction func)
		{
			List<SCallback> list;
			if (!callbacks.TryGetValue(Convert.ToInt32(type), out list))
			{
				return;
			}

			list.RemoveAll(callback => callback.func == func);
		}

		public void Raise(gtEvent pEvent)
		{
			List<SCallback> list;
			if (pEvent == null || !callbacks.TryGetValue(Convert.ToInt32(pEvent.Type), out list))
			{
				return;
			}

			// A callback may add or remove callbacks, so the callbacks of this moment are called
			// from a copy.
			SCallback[] current = list.ToArray();
			object eventUserData = pEvent.UserData;
			for (int i = 0; i < current.Length; ++i)
			{
				pEvent.UserData = current[i].userData != null ? current[i].userData : eventUserData;
				current[i].func(pEvent);
			}
			pEvent.UserData = eventUserData;
		}
	}
}
