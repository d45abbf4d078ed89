// Stands in for the Unity engine (UnityEngine.Time): game time advances by a fixed step each frame of the
// stand-in frame loop (UnityEngine.StandIn.Player); realtimeSinceStartup is real time.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		internal static float s_Time;
		internal static float s_DeltaTime;

		public static float time { get { return s_Time; } }

		public static float deltaTime { get { return s_DeltaTime; } }

		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
	}
}
