/*
 * Draws navigation buttons over the web view and turns the URL the page finishes on into one
 * success, cancel or failure notification. Subscribers attach to the static events before Open.
 * Close hides the view, fires at most one event and then clears all three, so each session's
 * callbacks run at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik {

	public class WebViewUI : MonoBehaviour {
		
		public static event Action<object> didSucceedEvent;
		public static event Action didCancelEvent;
		public static event Action<Error> didFailEvent;

		private void Awake() {
			webViewObject = transform.GetComponent<WebViewObject>();
		}

		private void OnGUI() {
			if (opened) {
				// Back, Next and Refresh act on the page's own history and reload; the Close
				// button passes no URL, which reports a cancel.
				if (GUI.Button(new Rect(10, 10, 80, 20), "Back")) {
					webViewObject.EvaluateJS("window.history.go(-1);");
				}
				if (GUI.Button(new Rect(100, 10, 80, 20), "Next")) {
					webViewObject.EvaluateJS("window.history.go(+1);");
				}
				if (GUI.Button(new Rect(200, 10, 80, 20), "Refresh")) {
					webViewObject.EvaluateJS("location.reload();");
				}
				if (GUI.Button(new Rect(Screen.width - 100, 10, 80, 20), "Close")) {
					Close();
				}
			}
		}

		public void Open () {
			opened = true;
			webViewObject.SetVisibility(true);
		}

		public void Close(string url = null) {
			opened = false;
			webViewObject.SetVisibility(false);
			if (url == null) {
				Cancel();
			} else {
				var parameters = ParseQueryString(url);
				// Only the login-related paths produce a session or an error; finishing on any
				// other URL, such as settings or agreement, reports a cancel.
				if (url.Contains (WebView.URL_USER_LOGIN) ||
					url.Contains (WebView.URL_EXTERNALS_LOGINBY_FACEBOOK) ||
					url.Contains (WebView.URL_EXTERNALS_LOGINBY_TWITTER) ||
					url.Contains (WebView.URL_USER_ENISHLOGIN)
				) {
					HandleUserCreate(parameters);
				} else {
					Cancel();
				}
			}
			// Clearing after dispatch stops callbacks from one Open from firing on a later Close.
			RemoveAllDelegates();
		}

		private void Cancel() {
			if (didCancelEvent != null) {
				didCancelEvent();
			}
		}
		private void Succeed(object obj) {
			if (didSucceedEvent != null) {
				didSucceedEvent(obj);
			}
		}
		private void Fail(Error err) {
			if (didFailEvent != null) {
				didFailEvent(err);
			}
		}
		private void RemoveAllDelegates() {
			didSucceedEvent = null;
			didCancelEvent = null;
			didFailEvent = null;
		}

		private void HandleUserCreate(Dictionary<string, string> parameters) {
            // success must be exactly "true". A missing session_id or guid leaves that Session
            // field unset.
            if (parameters.ContainsKey("success") && parameters["success"] == "true") {

				var session = new Session();
				if (parameters.ContainsKey("session_id")) {
					session.SessionId = parameters["session_id"];
				}

				if (parameters.ContainsKey("guid")) {
					session.Guid = parameters["guid"];
				}
				
				Succeed(session);
			} else {
				HandleError(parameters);
			}
		}

		private void HandleError(Dictionary<string, string> parameters) {
			string codeString = "0";
			if (parameters.ContainsKey("code")) {
				codeString = parameters["code"];
			}
			string message = string.Empty;
			if (parameters.ContainsKey("message")) {
				message = parameters["message"];
			}
			// A missing code gives 0, and a non-numeric code makes Convert.ToInt32 throw. For
			// example, ?success=false&code=10001&message=x fails with 10001, which is
			// ErrorType.InvalidCredentials.
			var code = Convert.ToInt32(codeString);

			Fail(new Error(code, message));
		}

		private Dictionary<string, string> ParseQueryString(string url) {
			var ret = new Dictionary<string, string>();

			// The query is everything after the first ?; with no ?, Split yields one empty piece,
			// which is skipped, so the result is empty.
			var index = url.IndexOf("?");
			var query = string.Empty;
			if (index >= 0) {
				query = url.Substring(index + 1);
			}

			var list = query.Split(new char[] { '&' });
			foreach (var pair in list) {
				var item = pair.Split(new char[] { '=' });
				// Pieces without = are dropped, and a value keeps only the text before any second
				// =. Values stay percent-escaped, and a repeated key makes Add throw. For example,
				// a=1&b&c=2 gives a:1 and c:2.
				if (item.Length > 1) {
					var key = item[0].Trim();
					var val = item[1].Trim();
					ret.Add(key, val);
				}
			}

			return ret;
		}

		private WebViewObject webViewObject;
		private bool opened;
	}
}
