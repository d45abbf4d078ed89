/*
 * Delivers the outcome of a user deletion to delegates on two static events and treats each
 * registration as one-shot. DidDeleteUser fires the success event. DidDeleteUserFail parses an
 * Error from the JSON and fires the failure event. Both clear both events once they have notified.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 管理用ハンドラ
/// </summary>
	public class AdminHandler : MonoBehaviour
	{
		// ユーザ削除完了イベント
		public static event Action didDeleteUserEvent;
		// ユーザ削除失敗イベント
		public static event Action<Error> didDeleteUserFailEvent;
	
		/// <summary>
		/// ユーザ削除完了コールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidDeleteUser(string json)
		{
			// Even with no success listener, the failure delegate is dropped, so it cannot fire
			// for a later request.
			if (didDeleteUserEvent == null) {
				Debug.Log ("No delegate for Admin#didDelegateUser");
				didDeleteUserFailEvent = null;
				return;
			}
	
			didDeleteUserEvent ();

			didDeleteUserEvent = null;
			didDeleteUserFailEvent = null;
		}
	
		/// <summary>
		/// ユーザ削除時の失敗時のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidDeleteUserFail(string json)
		{
			if (didDeleteUserFailEvent == null) {
				Debug.Log ("No delegate for Admin#didDeleteUserFailEvent");
				didDeleteUserEvent = null;
				return;
			}
	
			try {
				Error model = JsonReader.Deserialize<Error> (json);
				didDeleteUserFailEvent (model);
			} catch (JsonDeserializationException e) {
				didDeleteUserFailEvent (new Error(e));
			}

			didDeleteUserEvent = null;
			didDeleteUserFailEvent = null;
		}
	}
}
