/*
 * Turns authorization outcomes into calls on one-shot static events. A successful authorization
 * parses a Session, account editing and cancellation fire without data, and failures parse an
 * Error. Each method logs and returns early when its own event is empty. Success paths clear their
 * own event and didFailEvent, while cancel and fail clear all four events through
 * RemoveAllDelegates.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 認証ハンドラ
/// </summary>
	public class AuthorizationHandler : MonoBehaviour {
		// 認証成功のイベント
		public static event Action<Session> didAuthorizeEvent;
		// アカウント情報編集のイベント
		public static event Action didAccountSettingEvent;
		// キャンセル時のイベント
		public static event Action didCancelEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		
		/// <summary>
		/// 認証成功時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidAuthorize(string json)
		{
			if(didAuthorizeEvent == null)
			{
				Debug.Log ("No delegate for DidAuthorize");
				return;
			}
			
			try {
				Session model = JsonReader.Deserialize<Session> (json);
				didAuthorizeEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			// didCancelEvent and didAccountSettingEvent stay registered after a successful
			// authorization.
			didAuthorizeEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// アカウント情報(プロフィール)編集成功時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidAccountSetting(string json)
		{
			if(didAccountSettingEvent == null)
			{
				Debug.Log ("No delegate for DidAccountSetting");
				return;
			}
			
			// The JSON argument is not read; subscribers are only told that editing finished.
			didAccountSettingEvent ();

			didAccountSettingEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// キャンセル時のコールバック
		/// </summary>
		public void DidCancel () {
			if(didCancelEvent == null)
			{
				Debug.Log ("No delegate for DidCancel");
				return;
			}

			didCancelEvent();
			// Cancelling drops every registered listener, including a pending authorize or
			// account-setting callback.
			RemoveAllDelegates ();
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
				// If the error body cannot be parsed, the exception itself becomes the Error.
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
			didAuthorizeEvent = null;
			didAccountSettingEvent = null;
			didCancelEvent = null;
			didFailEvent = null;
		}
	}
}
