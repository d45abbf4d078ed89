/*
 * Forwards real-time messaging joins, leaves and event registrations to the native RmsService
 * class. Each method first subscribes its callbacks to RmsHandler's static events and then calls
 * the native side. Off Android it does nothing and calls no callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用RMS(リアルタイムメッセージ)サービス
	/// </summary>
	public class RmsAndroidService : IRmsService
	{
		public void JoinTo(string channel, Action<RmsResult> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				RmsHandler.didJoinEvent += onSuccess;
				RmsHandler.didFailEvent += onError;
				
				Call("joinTo", new object[]{channel});
			}
		}

		public void LeaveFrom(string channel, Action<RmsResult> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				RmsHandler.didLeaveEvent += onSuccess;
				RmsHandler.didFailEvent += onError;
				
				Call("leaveFrom", new object[]{channel});
			}
		}

		public void RegisterEvent(string channel, string eventName, Action<RmsResult> onSuccess, Action<Error> onError, Action<Hashtable> callback)
		{
			if (Application.platform == RuntimePlatform.Android) {
				RmsHandler.didRegisterEventEvent += onSuccess;
				RmsHandler.didFailEvent += onError;
				// Events on the channel reach the callback for as long as the app runs.
				RmsHandler.eventCallbacks[channel + "/" + eventName] = callback;
				
				// The event callback is stored under channel + "/" + eventName, such as
				// "lobby/chat", so registering the same pair again replaces the earlier callback.
				Call("registerEvent", new object[]{channel, eventName});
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
			// A fresh class handle is made for every call.
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.RmsService");
			classObject.CallStatic(service, args);
		}
	}
}
