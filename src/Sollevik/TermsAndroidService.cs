using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Termsサービス
	/// </summary>
	public class TermsAndroidService : ITermsService
	{
		/// <summary>
		/// 約款 GetStatus
		/// </summary>
		/// <param name="onSuccess">OnSuccess.</param>
		/// <param name="onError">OnError.</param>
		public void GetStatus(System.Action<Terms> onSuccess, System.Action<Error> onError)
		{
			// Off Android this method does nothing, so neither callback ever fires and the caller
			// waits indefinitely.
			if (Application.platform == RuntimePlatform.Android) {
				// Subscribe before calling, because the native reply can only reach callbacks that
				// are already registered.
				TermsHandler.didGetStatusEvent += onSuccess;
				TermsHandler.didFailEvent += onError;
				
				Call("getStatus");
			}
		}
		/// <summary>
		/// 約款 Agree
		/// </summary>
		/// <param name="onSuccess">OnSuccess.</param>
		/// <param name="onError">OnError.</param>
		public void Agree(System.Action<Terms> onSuccess, System.Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				TermsHandler.didAgreeEvent += onSuccess;
				TermsHandler.didFailEvent += onError;
				
				Call("agree");
			}
		}
		/// <summary>
		/// 約款表示
		/// </summary>
		public void ShowTerms()
		{
			// Unlike GetStatus and Agree, there is no platform check here, so calling this outside
			// Android tries to create a Java class anyway.
			Call("showTerms");
		}
		
		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			// The class name must match the native side exactly, because static methods are looked
			// up by the name string passed to Call.
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.TermsService");
			classObject.CallStatic(service, args);
		}
	}
}
