// Stands in for the Unity engine (UnityEngine.Time): game time advances by a fixed step each frame of the
// stand-in frame loop (UnityEngine.StandIn.Player); realtimeSinceStartup is real time, which each frame also
// advances by at least its step: frames run faster than the wall clock, and N frames are N frames of real time.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		internal static float s_Time;
		internal static float s_DeltaTime;
		// How far real time has run ahead of the wall clock, and the real time of the last frame.
		private static double s_Ahead, s_FrameRealTime;

		public static float time { get { return s_Time; } }

		public static int frameCount { get { return StandIn.Player.FrameCount; } }

		public static float deltaTime { get { return s_DeltaTime; } }

		public static float realtimeSinceStartup { get { return (float)(s_Clock.Elapsed.TotalSeconds + s_Ahead); } }

		// A frame: real time goes on by at least the step since the last frame.
		internal static void StepRealTime(float step)
		{
			double wall = s_Clock.Elapsed.TotalSeconds;
			s_Ahead = Math.Max(s_Ahead, s_FrameRealTime + step - wall);
			s_FrameRealTime = wall + s_Ahead;
		}
	}
}
