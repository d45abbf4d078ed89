/*
 * Forwards action-log calls (the user id, boot, taps and events) to static methods of a Java class
 * through AndroidJavaClass. This happens only when the app runs on Android; on other platforms
 * every method returns without doing anything. LogEvent sends its parameters as a JSON string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用ActionLogサービス
	/// </summary>
	public class ActionLogAndroidService : IActionLogService
	{
		public void SetUserId(string userId)
		{
			if (Application.platform == RuntimePlatform.Android) {
				Call("setUserId", new object[]{userId});
			}
		}

		public void LogBoot()
		{
			if (Application.platform == RuntimePlatform.Android) {
				Call("logBoot");
			}
		}

		public void LogTap(string src, string dst)
		{
			if (Application.platform == RuntimePlatform.Android) {
				Call("logTap", new object[]{src, dst});
			}
		}

		public void LogEvent(string type, Dictionary<string, string> parameters)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// The dictionary crosses to Java as one JSON string written by JsonFx, e.g.
				// {"stage":"3"} for a single pair.
				Call("logEvent", new object[]{type, JsonFx.JsonWriter.Serialize(parameters)});
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			// The Java class is looked up again on each call; service names its static method and
			// args become that method's arguments.
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.ActionLogService");
			classObject.CallStatic(service, args);
		}
	}
}
