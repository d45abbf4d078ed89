/*
 * Turns JSON answers for user lookups into a User or a ModelList of User and hands each one once
 * to didGetEvent or didGetListEvent. After each answer, that event and didFailEvent are set to
 * null. Unreadable JSON goes to didFailEvent as an Error, and all three events are cleared.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// ユーザーハンドラ
/// </summary>
	public class UserHandler : MonoBehaviour
	{
		// ユーザー取得完了イベント
		public static event Action<User> didGetEvent;
		// ユーザー一覧取得完了イベント
		public static event Action<ModelList<User>> didGetListEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;

		/// <summary>
		/// ユーザー取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGet(string json)
		{
			// With no subscriber, the answer is only logged, and didFailEvent stays set.
			if(didGetEvent == null)
			{
				Debug.Log ("No delegate for DidGet");
				return;
			}

			try {
				User model = JsonReader.Deserialize<User> (json);
				didGetEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			// This runs after a parse failure too, so the get subscriber is dropped even when no
			// failure subscriber existed.
			didGetEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// ユーザー一覧取得完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidGetList(string json)
		{
			if(didGetListEvent == null)
			{
				Debug.Log ("No delegate for DidGetList");
				return;
			}

			try {
				// A list answer is read into ModelList of User, which carries the users and a
				// TotalCount.
				ModelList<User> model = JsonReader.Deserialize<ModelList<User>> (json);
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

			// Any failure clears both the single and list subscribers, not only the one that
			// failed.
			RemoveAllDelegates ();
		}

		/// <summary>
		/// エラーハンドリング
		/// </summary>
		/// <param name="e">E.</param>
		protected void JsonDeserializationFail(Exception e)
		{
			// With no failure subscriber this returns early without clearing anything.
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
			didGetEvent = null;
			didGetListEvent = null;
			didFailEvent = null;
		}
	}
}
