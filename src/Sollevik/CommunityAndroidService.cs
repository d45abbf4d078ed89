/*
 * Opens and closes a native community page on Android. Open adds its callbacks to
 * CommunityHandler's events and calls the Java method open. Elsewhere, both methods do nothing.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Communityサービス
	/// </summary>
	public class CommunityAndroidService : ICommunityService
	{
		public void Open(Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				CommunityHandler.didOpenEvent += onSuccess;
				CommunityHandler.didFailEvent += onError;
				
				Call("open");
			}
		}

		public void Close()
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Close takes no callbacks and subscribes nothing, so the caller hears nothing
				// back.
				Call("close");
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.CommunityService");
			classObject.CallStatic(service, args);
		}
	}
}
