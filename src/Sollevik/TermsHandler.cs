/*
 * Turns JSON answers about the app's terms into Terms models and hands each one once to
 * didGetStatusEvent or didAgreeEvent. After each answer, that event and didFailEvent are set to
 * null. Unreadable JSON goes to didFailEvent as an Error, and all three events are cleared.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 利用規約ハンドラ
/// </summary>
	public class TermsHandler : MonoBehaviour
	{
		// ステータス取得完了イベント
		public static event Action<Terms> didGetStatusEvent;
		// 同意完了イベント
		public static event Action<Terms> didAgreeEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;

		/// <summary>
		/// ステータス取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGetStatus(string json)
		{
			// With no subscriber, the answer is only logged. didFailEvent is kept.
			if(didGetStatusEvent == null)
			{
				Debug.Log ("No delegate for DidGetStatus");
				return;
			}

			try {
				Terms model = JsonReader.Deserialize<Terms> (json);
				didGetStatusEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			// Clearing here makes the subscription one-shot, even when parsing failed and no
			// failure subscriber was there to clear it.
			didGetStatusEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// 同意完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidAgree(string json)
		{
			if(didAgreeEvent == null)
			{
				Debug.Log ("No delegate for DidAgree");
				return;
			}

			try {
				Terms model = JsonReader.Deserialize<Terms> (json);
				didAgreeEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didAgreeEvent = null;
			didFailEvent = null;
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

			// A failure drops every pending subscriber, status and agree alike.
			RemoveAllDelegates ();
		}

		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			// With no failure subscriber this returns early without clearing; the caller's own
			// clearing follows.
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
			didGetStatusEvent = null;
			didAgreeEvent = null;
			didFailEvent = null;
		}
	}
}
