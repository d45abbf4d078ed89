/*
 * Delivers app profile results to one-shot static events. A single get and an update both parse an
 * AppProfile, the list call parses a ModelList<AppProfile>, and failures parse an Error. Success
 * paths clear only their own event plus didFailEvent, while DidFail and JsonDeserializationFail
 * clear all four. Because the events are static, subscribers are shared by every instance of this
 * handler.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
	/// <summary>
	/// アプリ情報ハンドラ
	/// </summary>
	public class AppProfilesHandler : MonoBehaviour {
		// 単体取得時のイベント
		public static event Action<AppProfile> didGetEvent;
		// 一覧取得時のイベント
		public static event Action<ModelList<AppProfile>> didGetListEvent;
		// 更新時のイベント
		public static event Action<AppProfile> didUpdateEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		
		/// <summary>
		/// 取得時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGet(string json)
		{	
			if(didGetEvent == null)
			{
				return;
			}
			
			try {
				AppProfile model = JsonReader.Deserialize<AppProfile> (json);
				didGetEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			// Only the get and failure events are cleared, so pending list or update subscribers
			// survive a successful get.
			didGetEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// 一覧取得時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGetList(string json)
		{	
			if(didGetListEvent == null)
			{
				return;
			}
			
			try {
				// The whole list shape is parsed in one call; a mismatch raises
				// JsonDeserializationException and is passed on as an Error.
				ModelList<AppProfile> model = JsonReader.Deserialize<ModelList<AppProfile>> (json);
				didGetListEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			didGetListEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// 更新時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidUpdate(string json)
		{	
			if(didUpdateEvent == null)
			{
				return;
			}
			
			try {
				AppProfile model = JsonReader.Deserialize<AppProfile> (json);
				didUpdateEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			didUpdateEvent = null;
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
			
			// A failure ends every pending request of this handler, not only the one that failed.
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
			
			// Wrapping the exception lets failure listeners receive one type for both server
			// errors and parse errors.
			didFailEvent(new Error(e));
			RemoveAllDelegates ();
		}
		
		/// <summary>
		/// デリゲート初期化
		/// </summary>
		protected void RemoveAllDelegates(){
			didGetEvent = null;
			didGetListEvent = null;
			didUpdateEvent = null;
			didFailEvent = null;
		}
	}
}
