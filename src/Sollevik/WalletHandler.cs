/*
 * Turns the JSON results of wallet calls into typed models and passes them to whoever subscribed
 * to the static events. Each event is one-shot: a success callback clears its own event and
 * didFailEvent after raising it, and a failure clears every event, so a caller subscribes again
 * before each request. JSON that does not parse is reported through didFailEvent as an Error
 * wrapping the exception.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// ウォレットハンドラ
/// </summary>
	public class WalletHandler : MonoBehaviour
	{
		// 残高照会完了イベント
		public static event Action<Balance> didBalanceEvent;
		// 入金完了イベント
		public static event Action<CurrencyInfo> didDepositEvent;
		// 出金完了イベント
		public static event Action<CurrencyInfo> didWithdrawEvent;
		// 失敗時のイベント
		public static event Action<Error> didFailEvent;

		/// <summary>
		/// 残高照会完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidBalance(string json)
		{
			// Without a listener the JSON is not parsed and no event is cleared.
			if(didBalanceEvent == null)
			{
				Debug.Log ("No delegate for DidBalance");
				return;
			}

			try {
				Balance model = JsonReader.Deserialize<Balance> (json);
				didBalanceEvent (model);
			} catch (JsonDeserializationException e) {
				// Reports the parse error and clears all events, so the clearing below then finds
				// them already null.
				JsonDeserializationFail (e);
			}

			didBalanceEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// 入金完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidDeposit(string json)
		{
			if(didDepositEvent == null)
			{
				Debug.Log ("No delegate for DidDeposit");
				return;
			}

			try {
				CurrencyInfo model = JsonReader.Deserialize<CurrencyInfo> (json);
				didDepositEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didDepositEvent = null;
			didFailEvent = null;
		}

		/// <summary>
		/// 出金完了のコールバック
		/// </summary>
		/// <param name="json">Json.</param>
		public void DidWithdraw(string json)
		{
			if(didWithdrawEvent == null)
			{
				Debug.Log ("No delegate for DidWithdraw");
				return;
			}

			try {
				CurrencyInfo model = JsonReader.Deserialize<CurrencyInfo> (json);
				didWithdrawEvent (model);
			} catch (JsonDeserializationException e) {
				JsonDeserializationFail (e);
			}

			didWithdrawEvent = null;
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
				// A failure body that does not parse is still reported, as an Error made from the
				// exception.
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
			// With no failure listener the other events are left as they are.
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
			didBalanceEvent = null;
			didDepositEvent = null;
			didWithdrawEvent = null;
			didFailEvent = null;
		}
	}
}
