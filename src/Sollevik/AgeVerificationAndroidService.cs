/*
 * On Android, sends age checks and birth-month registration to a static Java service and reports
 * results through AgeVerificationHandler's events. On other platforms both methods return without
 * calling any callback.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用AgeVerificationサービス
	/// </summary>
	public class AgeVerificationAndroidService : IAgeVerificationService
	{
		public void Verify(Action<AgeVerification> onVerified, Action onNotVerified, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Verification has three outcomes, each with its own event: verified with the
				// stored record, not verified, or failed. All three are hooked before the Java
				// call starts.
				AgeVerificationHandler.verifiedEvent += onVerified;
				AgeVerificationHandler.notVerifiedEvent += onNotVerified;
				AgeVerificationHandler.didFailEvent += onError;
				
				Call("verify");
			}
		}

		public void Register(string birthmonth, Action<AgeVerification> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AgeVerificationHandler.didRegisterEvent += onSuccess;
				// Register adds its error callback to the same didFailEvent that Verify uses.
				AgeVerificationHandler.didFailEvent += onError;
				
				// birthmonth is passed on unchanged; the AgeVerification record holds it as
				// "YYYY-MM".
				Call("register", new object[]{birthmonth});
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.AgeVerificationService");
			classObject.CallStatic(service, args);
		}
	}
}
