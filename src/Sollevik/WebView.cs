/*
 * Opens an in-app web page for login-style flows. The constructor builds a GameObject carrying a
 * WebViewObject and a WebViewUI and routes messages from page JavaScript to WebViewUI.Close. Open
 * subscribes the caller's callbacks to WebViewUI's static events, which Close fires once and then
 * clears.
 */
using System;
using UnityEngine;


namespace Sollevik {
	public class WebView {

		public const string URL_SCHEME = "unity://unity/";
		public const string URL_USER_LOGIN = "/users/login";
		public const string URL_USER_ENISHLOGIN = "/users/enishlogin";
		public const string URL_USER_SETTING = "/users/settings";
		public const string URL_AGREEMENT = "/agreement";
		public const string URL_EXTERNALS_LOGINBY_FACEBOOK = "/externals/loginby/facebook";
		public const string URL_EXTERNALS_LOGINBY_TWITTER = "/externals/loginby/twitter";

		public WebView() {
			var go = new GameObject("WebViewObject");
			webViewObject = go.AddComponent<WebViewObject>();
			webViewUI = go.AddComponent<WebViewUI>();

			webViewObject.Init((msg) => {
				Debug.Log(string.Format("CallFromJS: {0}", msg));
				// Only messages starting with //unity close the view; the escaped message becomes
				// the URL whose query WebViewUI parses for the outcome.
				if (msg.StartsWith("//unity")) {
					webViewUI.Close(Uri.EscapeUriString(msg));
				}
			});
			webViewObject.SetMargins(10, 40, 10, 10);
		}

		public void Open<T>(string url, Action<T> onSuccess, Action onCancel, Action<Error> onError) {
			if (onSuccess != null) {
				WebViewUI.didSucceedEvent += (obj) => {
					// WebViewUI reports success with a Session, so a T that the cast rejects makes
					// this callback throw InvalidCastException.
					onSuccess ((T)obj);
				};
			}
			if (onCancel != null) {
				WebViewUI.didCancelEvent += onCancel;
			}
			if (onError != null) {
				WebViewUI.didFailEvent += onError;
			}
		
			// A page is loaded and shown only in the macOS editor; on other platforms the
			// callbacks are registered but nothing opens.
			if (Application.platform == RuntimePlatform.OSXEditor) {
				webViewObject.LoadURL(url);
				// Defines window.Unity.call, which signals the host by briefly inserting an iframe
				// whose src uses the unity: scheme.
				webViewObject.EvaluateJS(
					"window.addEventListener('load', function() {" +
					"\twindow.Unity = {" +
					"\t\tcall:function(msg) {" +
					"\t\t\tvar iframe = document.createElement('IFRAME');" +
					"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
					"\t\t\tdocument.documentElement.appendChild(iframe);" +
					"\t\t\tiframe.parentNode.removeChild(iframe);" +
					"\t\t\tiframe = null;" +
					"\t\t}" +
					"\t}" +
					"}, false);"
				);
				// 戻るボタン制御用にウィンドウが読み込まれたらクエリストリングを取得する
				webViewObject.EvaluateJS(
					"window.addEventListener('load', function() {" +
					"\tvar intervalId = setInterval(function() {" +
					"\t\tif(location.href.substring(0, 5) == 'unity') {" +
					"\t\t\tUnity.call(location.href);" +
					"\t\t\tclearInterval(intervalId);" +
					"\t\t}" +
					"\t}, 100);" +
					"}, false);"
				);
				webViewUI.Open();
			}
		}

		private WebViewObject webViewObject;
		private WebViewUI webViewUI;
	}
}
