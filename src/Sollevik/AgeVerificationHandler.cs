/*
 * Routes age-verification results to one-shot static events. A verified or registered result is
 * parsed into AgeVerification, an unverified result carries no data, and a failure arrives as
 * Error JSON. Each entry point returns early when its own event has no subscribers; otherwise it
 * invokes that event and then clears a set of events. A parse failure goes to didFailEvent through
 * JsonDeserializationFail, which also clears every event when a failure listener exists.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 年齢認証ハンドラ
/// </summary>
	public class AgeVerificationHandler : MonoBehaviour {
		// 認証済み成功時のイベント
		public static event Action<AgeVerification> verifiedEvent;
		// 未認証だった場合のイベント
		public static event Action notVerifiedEvent;
		// 登録成功時のイベント
		public static event Action<AgeVerification> didRegisterEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		
		/// <summary>
		/// 認証済み時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void OnVerified(string json)
		{	
			// With no subscriber the payload is ignored and no event is cleared, so delegates
			// waiting on other results stay registered.
			if(verifiedEvent == null)
			{
				return;
			}
			
			try {
				AgeVerification model = JsonReader.Deserialize<AgeVerification> (json);
				verifiedEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			verifiedEvent = null;
			notVerifiedEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// 未認証時のコールバック。
		/// </summary>
		public void OnNotVerified()
		{	
			if(notVerifiedEvent == null)
			{
				return;
			}
			
			notVerifiedEvent ();
			
			verifiedEvent = null;
			notVerifiedEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// 年齢登録時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidRegister(string json)
		{	
			if(didRegisterEvent == null)
			{
				return;
			}

			try {
				AgeVerification model = JsonReader.Deserialize<AgeVerification> (json);
				didRegisterEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			// Only didRegisterEvent and didFailEvent are cleared here; the verified and
			// not-verified events keep their subscribers.
			didRegisterEvent = null;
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
				// A failure body that cannot be parsed is still reported, with the exception
				// wrapped as an Error.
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
			verifiedEvent = null;
			notVerifiedEvent = null;
			didRegisterEvent = null;
			didFailEvent = null;
		}
	}
}
