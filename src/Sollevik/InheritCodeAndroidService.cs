/*
 * Forwards transfer-code creation and password updates to the native InheritCodeService class.
 * Each method subscribes its callbacks to InheritCodeHandler's static events before making the
 * call. Off Android it does nothing and calls neither callback.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用InheritCodeサービス
	/// </summary>
	public class InheritCodeAndroidService : IInheritCodeService
	{
		public void CreateWithPassword(string password, Action<InheritCode> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				InheritCodeHandler.didCreateWithPasswordEvent += onSuccess;
				InheritCodeHandler.didFailEvent += onError;
				
				Call("createWithPassword", new object[]{password});
			}
		}

		public void UpdatePassword(string inhertCode, string password, Action<InheritCode> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// A successful update is reported on didResetPasswordEvent, so that is the event
				// the callback joins.
				InheritCodeHandler.didResetPasswordEvent += onSuccess;
				InheritCodeHandler.didFailEvent += onError;
				
				Call("updatePassword", new object[]{inhertCode, password});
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.InheritCodeService");
			classObject.CallStatic(service, args);
		}
	}
}
