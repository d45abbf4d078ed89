// The game calls the logger unqualified in every file and as gt.gtLogger in
// ExampleDebugCommandManager: it lives in namespace gt, imported here for every file.
global using gt;

using System;
using UnityEngine;

namespace gt
{
	/// <summary>
	/// The framework's log, written through UnityEngine.Debug. A category given first is put in
	/// front of the message as "[category] "; a message with arguments is a string.Format format.
	/// The game manager holds one logger and calls SetAsSingleton and Destroy on it; logging is
	/// static, so neither has anything to do.
	/// </summary>
	[Serializable]
	public class gtLogger
	{
		public void SetAsSingleton()
		{
		}

		public static void Destroy()
		{
		}

		public static void Log(string message)
		{
			Debug.Log(message);
		}

		public static void Log(string category, string format, params object[] args)
		{
			Debug.Log(Compose(category, format, args));
		}

		public static void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}

		public static void LogWarning(string category, string format, params object[] args)
		{
			Debug.LogWarning(Compose(category, format, args));
		}

		public static void LogError(string message)
		{
			Debug.LogError(message);
		}

		public static void LogError(string category, string format, params object[] args)
		{
			Debug.LogError(Compose(category, format, args));
		}

		/// <summary>
		/// Logs the error code with the message (a format when arguments follow) and hands the code
		/// back, so a failing call can return it in one line.
		/// </summary>
		public static BlErrorCode LogError(string category, BlErrorCode error, string format = null, params object[] args)
		{
			string text = error.ToString();
			if (!string.IsNullOrEmpty(format))
			{
				text += ": " + Compose(null, format, args);
			}

			Debug.LogError(Compose(category, text, null));
			return error;
		}

		public static void LogSuccess(string message)
		{
			Debug.Log("[success] " + message);
		}

		public static void LogException(Exception exception)
		{
			Debug.LogException(exception);
		}

		private static string Compose(string category, string format, object[] args)
		{
			string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
			return string.IsNullOrEmpty(category) ? message : "[" + category + "] " + message;
		}
	}
}
