/*
 * Forwards policy-document requests to a native Android class. On Android, each method adds its
 * callbacks to the static events of AgreementHandler and then calls the Java static method of the
 * same name in camel case. The result reaches the caller only when that handler raises the event.
 * Off Android, nothing is subscribed, called or answered.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Agreementサービス
	/// </summary>
	public class AgreementAndroidService : IAgreementService
	{
		public void GetUsePolicy(Action<Agreement> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// The four Get methods add to the same didGet event, and all eight methods add to
				// the same didFailEvent. So the event, not the document asked for, decides which
				// callbacks run.
				AgreementHandler.didGet += onSuccess;
				AgreementHandler.didFailEvent += onError;
				
				Call("getUsePolicy");
			}
		}

		public void GetTradeLaw(Action<Agreement> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didGet += onSuccess;
				AgreementHandler.didFailEvent += onError;
				
				Call("getTradeLaw");
			}
		}

		public void GetPrivacyPolicy(Action<Agreement> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didGet += onSuccess;
				AgreementHandler.didFailEvent += onError;
				
				Call("getPrivacyPolicy");
			}
		}

		public void GetCurrency(Action<Agreement> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didGet += onSuccess;
				AgreementHandler.didFailEvent += onError;
				
				Call("getCurrency");
			}
		}

		public void ShowUsePolicy(Action<Model> onClose, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// The Show methods subscribe onClose to didClose, an Action<Model> event separate
				// from didGet.
				AgreementHandler.didClose += onClose;
				AgreementHandler.didFailEvent += onError;
				
				Call("showUsePolicy");
			}
		}

		public void ShowTradeLaw(Action<Model> onClose, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didClose += onClose;
				AgreementHandler.didFailEvent += onError;
				
				Call("showTradeLaw");
			}
		}

		public void ShowPrivacyPolicy(Action<Model> onClose, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didClose += onClose;
				AgreementHandler.didFailEvent += onError;
				
				Call("showPrivacyPolicy");
			}
		}

		public void ShowCurrency(Action<Model> onClose, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgreementHandler.didClose += onClose;
				AgreementHandler.didFailEvent += onError;
				
				Call("showCurrency");
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			// Logs the method name, then looks up the Java class and calls the static method with
			// args. With no args the params array is empty, so a Java method without parameters is
			// called.
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.AgreementService");
			classObject.CallStatic(service, args);
		}
	}
}
