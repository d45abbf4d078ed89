/*
 * Delivers inherit-code results to one-shot static events. Creating with a password and resetting
 * a password both parse an InheritCode, and failures parse an Error. A successful callback clears
 * its own event and didFailEvent but leaves the other success event registered. DidFail clears all
 * three, and so does JsonDeserializationFail when a failure listener exists.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 引継コードハンドラ
/// </summary>
	public class InheritCodeHandler : MonoBehaviour {
		// 作成成功時のイベント
		public static event Action<InheritCode> didCreateWithPasswordEvent;
		// パスワードリセット成功時のイベント
		public static event Action<InheritCode> didResetPasswordEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		
		/// <summary>
		/// 作成成功時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidCreateWithPassword(string json)
		{	
			if(didCreateWithPasswordEvent == null)
			{
				return;
			}

			try {
				// Parsing comes before notification, so a malformed body never reaches the success
				// listener and is reported as an Error instead.
				InheritCode model = JsonReader.Deserialize<InheritCode> (json);
				didCreateWithPasswordEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			didCreateWithPasswordEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// パスワードリセット時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidResetPassword(string json)
		{	
			if(didResetPasswordEvent == null)
			{
				return;
			}

			try {
				InheritCode model = JsonReader.Deserialize<InheritCode> (json);
				didResetPasswordEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			// A reset result does not clear didCreateWithPasswordEvent.
			didResetPasswordEvent = null;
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
			
			RemoveAllDelegates ();
		}
		
		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			// When nobody listens for failures, the parse exception is discarded and the events
			// are left for the caller to clear.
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
			didCreateWithPasswordEvent = null;
			didResetPasswordEvent = null;
			didFailEvent = null;
		}
	}
}
