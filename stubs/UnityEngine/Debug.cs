// Stands in for the Unity engine (UnityEngine.Debug): the game's log goes to the stand-in's log writer
// (UnityEngine.StandIn.Player.LogOutput, the console unless the start sets another).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Debug
	{
		// A release build unless the start says otherwise (Player.IsDebugBuild).
		public static bool isDebugBuild { get { return Player.IsDebugBuild; } }

		public static void Log(object message)
		{
			Player.WriteLog("Log", message);
		}

		public static void LogWarning(object message)
		{
			Player.WriteLog("Warning", message);
		}

		public static void LogError(object message)
		{
			Player.WriteLog("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Player.WriteLog("Exception", exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Player.WriteLog("Exception", exception);
		}
	}
}
