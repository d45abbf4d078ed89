using System.Collections.Generic;
using UnityEngine;

namespace pellaNo
{
	/// <summary>
	/// The game's one timer: AddDelay calls a callback once after a delay in milliseconds.
	/// Timers are keyed by id, so adding a timer under a pending id replaces it. Update, called
	/// every frame (and more often while loading), calls the callbacks whose time has come; the
	/// time is game time (Time.time), so extra calls in one frame do not speed it up.
	/// </summary>
	public static class gtTimer
	{
		private class STimer
		{
			public int id;
			public double fireTime;
			public gtEventHandler.CallbackFunction callback;
			public object userData;
		}

		private static List<STimer> timers = new List<STimer>();

		public static void Create()
		{
			timers.Clear();
		}

		/// <summary>
		/// The delay is picked between minDelay and maxDelay (both in milliseconds); with both the
		/// same it is that delay.
		/// </summary>
		public static void AddDelay(double minDelay, int id, gtEventHandler.CallbackFunction callback, object userData, double maxDelay)
		{
			double delay = minDelay;
			if (maxDelay > minDelay)
			{
				delay = minDelay + (maxDelay - minDelay) * Random.value;
			}

			timers.RemoveAll(timer => timer.id == id);

			STimer newTimer = new STimer();
			newTimer.id = id;
			newTimer.fireTime = NowMs() + delay;
			newTimer.callback = callback;
			newTimer.userData = userData;
			timers.Add(newTimer);
		}

		public static void Update()
		{
			double now = NowMs();
			STimer[] current = timers.ToArray();
			for (int i = 0; i < current.Length; ++i)
			{
				// Removed before the call, so the callback can add a timer under the same id.
				if (current[i].fireTime > now || !timers.Remove(current[i]))
				{
					continue;
				}

				if (current[i].callback != null)
				{
					current[i].callback(new gtEvent(ETimerEvent_Type.Default, current[i].userData));
				}
			}
		}

		private static double NowMs()
		{
			return Time.time * 1000.0;
		}
	}
}
