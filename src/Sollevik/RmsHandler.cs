/*
 * Turns JSON answers from the real-time messaging service into models and hands each one to the
 * static event waiting for it. A completion method calls its event once and then sets it and
 * didFailEvent to null. Each subscription therefore serves a single answer. If the JSON cannot be
 * read, an Error goes to didFailEvent and all four events are cleared. Incoming channel events go
 * a different way: they are matched by "channel/event" to the callbacks in eventCallbacks, which
 * nothing here clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// RMS(リアルタイムメッセージ)ハンドラ
/// </summary>
	public class RmsHandler : MonoBehaviour
	{
		// チャンネル参加完了イベント
		public static event Action<RmsResult> didJoinEvent;
		// チャンネル退出完了イベント
		public static event Action<RmsResult> didLeaveEvent;
		// イベント登録完了イベント
		public static event Action<RmsResult> didRegisterEventEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		// 登録済みイベントのコールバック (channel + "/" + event)
		public static Dictionary<string, Action<Hashtable>> eventCallbacks = new Dictionary<string, Action<Hashtable>>();

		/// <summary>
		/// チャンネル参加完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidJoin(string json)
		{
			// With no subscriber, the answer is only logged. didFailEvent is left in place for a
			// later failure.
			if(didJoinEvent == null)
			{
				Debug.Log ("No delegate for DidJoin");
				return;
			}

			try {
				RmsResult model = JsonReader.Deserialize<RmsResult> (json);
				didJoinEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			// Clearing after the call makes each subscription one-shot. If parsing failed and
			// JsonDeserializationFail found no failure subscriber, it cleared nothing, so these
			// two lines still drop the join subscriber.
			didJoinEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// チャンネル退出完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidLeave(string json)
		{
			if(didLeaveEvent == null)
			{
				Debug.Log ("No delegate for DidLeave");
				return;
			}

			try {
				RmsResult model = JsonReader.Deserialize<RmsResult> (json);
				didLeaveEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didLeaveEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// イベント登録完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidRegisterEvent(string json)
		{
			if(didRegisterEventEvent == null)
			{
				Debug.Log ("No delegate for DidRegisterEvent");
				return;
			}

			try {
				RmsResult model = JsonReader.Deserialize<RmsResult> (json);
				didRegisterEventEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didRegisterEventEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// イベント受信時のコールバック: {"channel": ..., "event": ..., "data": {...}}
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidReceiveEvent(string json)
		{
			try {
				Dictionary<string, object> message = JsonReader.Deserialize<Dictionary<string, object>> (json);
				// Example: {"channel":"room1","event":"chat","data":{...}} gives the key
				// "room1/chat". That key must match the one the callback was stored under in
				// eventCallbacks.
				string key = message["channel"] + "/" + message["event"];
				Action<Hashtable> callback;
				if (!eventCallbacks.TryGetValue(key, out callback)) {
					Debug.Log ("No callback for RMS event " + key);
					return;
				}
				object data;
				message.TryGetValue("data", out data);
				// If "data" is missing or is not a JSON object, the callback gets an empty
				// Hashtable rather than null.
				Dictionary<string, object> fields = data as Dictionary<string, object>;
				callback (fields == null ? new Hashtable() : new Hashtable(fields));
			} catch (JsonDeserializationException e) {
				// Unlike the completion methods, a parse failure here is only logged. It never
				// reaches didFailEvent and clears no events.
				Debug.Log ("RmsHandler DidReceiveEvent: " + e.Message);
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
				didFailEvent (new Error(e));
			}

			// After a failure, every pending completion subscriber is dropped as well, so a later
			// join, leave or registration answer finds no delegate.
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

			// The exception is wrapped in an Error for the failure subscribers, then all events
			// are cleared. With no failure subscriber, the method returns early and leaves every
			// event as it was.
			didFailEvent(new Error(e));
			RemoveAllDelegates ();
		}

		/// <summary>
		/// デリゲート初期化
		/// </summary>
		protected void RemoveAllDelegates(){
			didJoinEvent = null;
			didLeaveEvent = null;
			didRegisterEventEvent = null;
			didFailEvent = null;
		}
	}
}
