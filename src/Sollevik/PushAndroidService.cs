/*
 * Registers for push notifications through the native PushService class. The registration
 * callbacks join PushHandler's events, which PushHandler clears after one answer. The two
 * notification callbacks are stored outright instead.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Pushサービス
	/// </summary>
	public class PushAndroidService : IPushService
	{
		public void Register(RemoteNotificationTypes notificationTypes,
		                     Action<PushToken> onSuccess,
		                     Action<Error> onError,
		                     Action<string, Hashtable> onLaunchFromRemoteNotification,
		                     Action<string, Hashtable> onReceiveRemoteNotification)
		{
			if (Application.platform == RuntimePlatform.Android) {
				PushHandler.didRegisterEvent += onSuccess;
				PushHandler.didFailEvent += onError;
				// Plain assignment, so a later Register replaces the notification callbacks of an
				// earlier one.
				PushHandler.launchFromRemoteNotification = onLaunchFromRemoteNotification;
				PushHandler.receiveRemoteNotification = onReceiveRemoteNotification;
				
				// The notification types are sent as their int value.
				Call("register", new object[]{(int)notificationTypes});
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.PushService");
			classObject.CallStatic(service, args);
		}
	}
}
