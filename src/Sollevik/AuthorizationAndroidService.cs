/*
 * Forwards sign-in requests to a native Android class. On Android, each method adds its callbacks
 * to AuthorizationHandler's static events and calls the Java static method named after it. On any
 * other platform it does nothing and no callback runs. The session reaches the caller only through
 * didAuthorizeEvent, a cancellation through didCancelEvent, and a failure through didFailEvent;
 * every method shares didCancelEvent and didFailEvent.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Authorizationサービス
	/// </summary>
	public class AuthorizationAndroidService : IAuthorizationService
	{
		public void AuthorizeWithDevice(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				// lang is the only argument of the device, account and login calls.
				Call("authorizeWithDevice", new object[]{lang});
			}
		}

		public void AuthorizeWithAccount(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				Call("authorizeWithAccount", new object[]{lang});
			}
		}

		public void AuthorizeWithCode(string code, string password, string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				// The arguments go in the order code, password, lang, and the Java method receives
				// them in that order.
				Call("authorizeWithCode", new object[]{code, password, lang});
			}
		}

		public void Reset(string resetToken, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				// Reset sends only the token, with no language.
				Call("reset", new object[]{resetToken});
			}
		}

		public void LoginByFacebook(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				// The three login methods differ only in the Java method they name. They answer
				// through the same events as the authorize methods.
				Call("loginByFacebook", new object[]{lang});
			}
		}

		public void LoginByTwitter(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				Call("loginByTwitter", new object[]{lang});
			}
		}

		public void LoginByMailAddress(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AuthorizationHandler.didAuthorizeEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				Call("loginByMailAddress", new object[]{lang});
			}
		}

		public void AccountSetting(Action onSuccess, Action onCancel, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// AccountSetting gives no session. Success comes through didAccountSettingEvent,
				// an Action without an argument, while cancel and failure share the events of the
				// sign-in methods.
				AuthorizationHandler.didAccountSettingEvent += onSuccess;
				AuthorizationHandler.didCancelEvent += onCancel;
				AuthorizationHandler.didFailEvent += onError;
				
				Call("accountSetting");
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			// Logs the method name, looks up the Java class and calls its static method with args;
			// for example, "authorizeWithCode" is called with three strings.
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.AuthorizationService");
			classObject.CallStatic(service, args);
		}
	}
}
