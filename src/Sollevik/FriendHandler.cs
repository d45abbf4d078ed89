/*
 * Dispatches friend results to one-shot static events. Add and get parse a Friend, remove parses a
 * Delete, the list call parses a ModelList<Friend>, and failures parse an Error. Each success
 * method returns early when its own event has no subscribers, invokes it, then clears that event
 * and didFailEvent. DidFail clears all five events, and so does JsonDeserializationFail when a
 * failure listener exists, so any failure cancels every pending friend request.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// フレンドハンドラ
/// </summary>
	public class FriendHandler : MonoBehaviour
	{
		// フレンド追加完了イベント
		public static event Action<Friend> didAddEvent;
		// フレンド取得完了イベント
		public static event Action<Friend> didGetEvent;
		// フレンド削除完了イベント
		public static event Action<Delete> didRemoveEvent;
		// フレンド取得完了イベント
		public static event Action<ModelList<Friend>> didGetListEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;
		
		/// <summary>
		/// フレンド追加完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidAdd(string json)
		{
			if(didAddEvent == null)
			{
				return;
			}
			
			try {
				Friend model = JsonReader.Deserialize<Friend> (json);
				didAddEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			// This clearing also runs after a failed parse, when JsonDeserializationFail may
			// already have cleared everything; assigning null again changes nothing.
			didAddEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// フレンド取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGet(string json)
		{
			if(didGetEvent == null)
			{
				return;
			}

			try {
				Friend model = JsonReader.Deserialize<Friend> (json);
				didGetEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			didGetEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// フレンド削除完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidRemove(string json)
		{
			if(didRemoveEvent == null)
			{
				return;
			}

			try {
				// The remove result is its own Delete model, not a Friend.
				Delete model = JsonReader.Deserialize<Delete> (json);
				didRemoveEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didRemoveEvent = null;
			didFailEvent = null;
		}
		
		/// <summary>
		/// フレンド一覧取得時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGetList(string json)
		{
			if(didGetListEvent == null)
			{
				return;
			}
			
			try {
				ModelList<Friend> model = JsonReader.Deserialize<ModelList<Friend>> (json);
				// Every subscriber in the multicast delegate receives the same list instance.
				didGetListEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}
			
			didGetListEvent = null;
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

			// This runs after notification, so any delegate a listener registers inside its
			// callback is removed here too.
			RemoveAllDelegates ();
		}

		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			// Without a failure listener the parse error is dropped and nothing is cleared here.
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
			didAddEvent = null;
			didGetEvent = null;
			didRemoveEvent = null;
			didGetListEvent = null;
			didFailEvent = null;
		}
	}
}
