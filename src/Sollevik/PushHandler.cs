/*
 * Receives the native push side's messages on the handler object and turns their JSON into
 * callbacks. Registration and failure answers go to one-shot static events, which are cleared once
 * an answer is handled. Incoming notifications go to the two long-lived callbacks, which nothing
 * here clears. A JSON parse error in a registration answer becomes an Error on didFailEvent, while
 * in a notification it is only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// プッシュ通知ハンドラ
/// </summary>
	public class PushHandler : MonoBehaviour
	{
		// 登録完了イベント
		public static event Action<PushToken> didRegisterEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		// 通知から起動した時のコールバック (登録の間ずっと有効)
		public static Action<string, Hashtable> launchFromRemoteNotification;
		// 起動中に通知を受けた時のコールバック (登録の間ずっと有効)
		public static Action<string, Hashtable> receiveRemoteNotification;

		/// <summary>
		/// 登録完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidRegister(string json)
		{
			// With no subscriber the message is dropped and nothing is cleared.
			if(didRegisterEvent == null)
			{
				Debug.Log ("No delegate for DidRegister");
				return;
			}

			try {
				PushToken model = JsonReader.Deserialize<PushToken> (json);
				didRegisterEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			// Cleared after success or a parse failure, so the next registration starts with no
			// earlier subscribers.
			didRegisterEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// 通知から起動した時のコールバック: {"message": ..., "data": {...}}
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidLaunchFromRemoteNotification(string json)
		{
			Notify(launchFromRemoteNotification, json);
		}

		/// <summary>
		/// 起動中に通知を受けた時のコールバック: {"message": ..., "data": {...}}
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidReceiveRemoteNotification(string json)
		{
			Notify(receiveRemoteNotification, json);
		}

		private void Notify(Action<string, Hashtable> callback, string json)
		{
			if (callback == null) {
				Debug.Log ("No delegate for the remote notification");
				return;
			}
			try {
				Dictionary<string, object> notification = JsonReader.Deserialize<Dictionary<string, object>> (json);
				object message;
				object data;
				// A missing key leaves the value null. For {"message":"Hi","data":{"a":1}} the
				// callback gets "Hi" and a Hashtable holding a=1, and when data is absent or not
				// an object it gets an empty Hashtable.
				notification.TryGetValue("message", out message);
				notification.TryGetValue("data", out data);
				Dictionary<string, object> fields = data as Dictionary<string, object>;
				callback (message as string, fields == null ? new Hashtable() : new Hashtable(fields));
			} catch (JsonDeserializationException e) {
				Debug.Log ("PushHandler: " + e.Message);
			}
		}

		/// <summary>
		/// 失敗時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidFail(string json)
		{
			if (didFailEvent == null) {
				Debug.Log ("No delegate for DidFail");
				return;
			}

			try {
				Error model = JsonReader.Deserialize<Error> (json);
				didFailEvent (model);
			} catch (JsonDeserializationException e) {
				// A failure message that cannot be parsed is still reported, as an Error wrapping
				// the exception.
				didFailEvent (new Error(e));
			}

			RemoveAllDelegates ();
		}

		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			if (didFailEvent == null) {
				return;
			}

			didFailEvent(new Error(e));
			RemoveAllDelegates ();
		}

		/// <summary>
		/// デリゲート初期化
		/// </summary>
		protected void RemoveAllDelegates(){
			didRegisterEvent = null;
			didFailEvent = null;
		}
	}
}
