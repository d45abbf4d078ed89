/*
 * Turns JSON answers to SNS requests into models and hands each one to the static event waiting
 * for it. A completion method calls its event once and then sets it and didFailEvent to null, so
 * each subscription serves a single answer. If the JSON cannot be read, an Error goes to
 * didFailEvent and all six events are cleared. DidFail itself also clears every event, dropping
 * any other request still waiting.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// SNSハンドラ
/// </summary>
	public class SnsHandler : MonoBehaviour
	{
		// 連携済みSNS一覧取得完了イベント
		public static event Action<ModelList<UserSNS>> didConnectedProvidersEvent;
		// SNS連携完了イベント
		public static event Action<Model> didConnectEvent;
		// SNS連携解除完了イベント
		public static event Action<Delete> didDisconnectEvent;
		// SNS情報取得完了イベント
		public static event Action<UserSNS> didGetInfoEvent;
		// 投稿完了イベント
		public static event Action<Model> didPostEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;

		/// <summary>
		/// 連携済みSNS一覧取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidConnectedProviders(string json)
		{
			// With no subscriber, the answer is only logged. didFailEvent stays for a later
			// failure.
			if(didConnectedProvidersEvent == null)
			{
				Debug.Log ("No delegate for DidConnectedProviders");
				return;
			}

			try {
				ModelList<UserSNS> model = JsonReader.Deserialize<ModelList<UserSNS>> (json);
				didConnectedProvidersEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			// If JsonDeserializationFail found no failure subscriber, it cleared nothing, so these
			// two lines still drop the subscriber.
			didConnectedProvidersEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// SNS連携完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidConnect(string json)
		{
			if(didConnectEvent == null)
			{
				Debug.Log ("No delegate for DidConnect");
				return;
			}

			try {
				// The answer is read as a UserSNS but the event is typed Model. Subscribers must
				// cast to reach the account fields.
				UserSNS model = JsonReader.Deserialize<UserSNS> (json);
				didConnectEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didConnectEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// SNS連携解除完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidDisconnect(string json)
		{
			if(didDisconnectEvent == null)
			{
				Debug.Log ("No delegate for DidDisconnect");
				return;
			}

			try {
				// Disconnect answers are read as Delete, the model the mock fills with a DelDate.
				Delete model = JsonReader.Deserialize<Delete> (json);
				didDisconnectEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didDisconnectEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// SNS情報取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGetInfo(string json)
		{
			if(didGetInfoEvent == null)
			{
				Debug.Log ("No delegate for DidGetInfo");
				return;
			}

			try {
				UserSNS model = JsonReader.Deserialize<UserSNS> (json);
				didGetInfoEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didGetInfoEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// 投稿完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidPost(string json)
		{
			if(didPostEvent == null)
			{
				Debug.Log ("No delegate for DidPost");
				return;
			}

			try {
				// A post answer is read only as a bare Model.
				Model model = JsonReader.Deserialize<Model> (json);
				didPostEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didPostEvent = null;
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

			// Any failure clears all six events, so subscribers of other pending SNS requests are
			// dropped too.
			RemoveAllDelegates ();
		}

		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			// With no failure subscriber this returns early, and the events stay for the caller's
			// own clearing.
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
			didConnectedProvidersEvent = null;
			didConnectEvent = null;
			didDisconnectEvent = null;
			didGetInfoEvent = null;
			didPostEvent = null;
			didFailEvent = null;
		}
	}
}
