/*
 * Passes agreement results to one-shot static listeners. DidGet parses an Agreement, DidClose
 * reports a new empty Model, and DidFail parses an Error. When any of them runs with a listener
 * present, RemoveAllDelegates clears all three events, so a get, close or fail callback ends every
 * pending registration at once.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// アグリーメントハンドラ
/// モデル取得時
/// </summary>
	public class AgreementHandler : MonoBehaviour {
		// Get時のイベント
		public static event Action<Agreement> didGet;
		// Close時のイベント
		public static event Action<Model> didClose;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;

		/// <summary>
		/// 取得成功時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGet(string json)
		{	
			if(didGet == null)
			{
				return;
			}
			
			try {
				Agreement model = JsonReader.Deserialize<Agreement> (json);
				// The agreement type is logged before subscribers see the model.
				Debug.Log ("AgreementHandler DidGet : " + model.Type);
				didGet (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			RemoveAllDelegates ();
		}
		
		/// <summary>
		/// 閲覧履歴送信時のコールバック
		/// </summary>
		public void DidClose()
		{	
			if(didClose == null)
			{
				return;
			}
			
			Debug.Log ("AgreementHandler DidClose");
			// No payload arrives on close, so subscribers receive a fresh Model instead of parsed
			// data.
			didClose ( new Model() );
			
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
			
			Debug.Log ("AgreementHandler DidFail");
			
			try {
				Error error = JsonReader.Deserialize<Error> (json);
				didFailEvent (error);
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
			if (didFailEvent == null) {
				return;
			}
			
			didFailEvent(new Error(e));
			// Clearing here runs only when a failure listener exists; otherwise DidGet's own
			// RemoveAllDelegates call still clears all three events afterwards.
			RemoveAllDelegates ();
		}
		
		/// <summary>
		/// デリゲート初期化
		/// </summary>
		protected void RemoveAllDelegates(){
			didGet = null;
			didClose = null;
			didFailEvent = null;
		}
	}
}
