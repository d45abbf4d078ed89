using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用WebViewサービス
	/// </summary>
	public class WebViewAndroidService : IWebViewService
	{
		/// <summary>
		/// 画面表示
		/// </summary>
		/// <param name="id">画面の識別ID</param>
		/// <param name="url">表示するURL</param>
		public void Open(string id, string url) {
			// Off Android, Open and Close do nothing at all.
			if (Application.platform == RuntimePlatform.Android) {

				// Open subscribes no callbacks; the id is what Close uses to target the same
				// screen.
				Call("open", new object[]{id, url});
			}
		}
		
		/// <summary>
		/// 画面を閉じる
		/// </summary>
		/// <param name="id">表示した画面の識別ID</param>
		public void Close(string id)
		{
			if (Application.platform == RuntimePlatform.Android) {
				Call("close", new object[]{id});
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.WebViewService");
			// Calls go to static methods of the WebViewService class, looked up by the given name.
			classObject.CallStatic(service, args);
		}
	}
}
