using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Walletサービス
	/// </summary>
	public class WalletAndroidService : IWalletService
	{
		/// <summary>
		/// 残高照会
		/// </summary>
		/// <param name="onSuccess">Callback on success.</param>
		/// <param name="onError">Callback on error.</param>
		public void Balance(System.Action<Balance> onSuccess, System.Action<Error> onError)
		{
			// Off Android nothing is subscribed or called, so neither callback ever fires.
			if (Application.platform == RuntimePlatform.Android) {
				WalletHandler.didBalanceEvent += onSuccess;
				// didFailEvent is shared by Balance, Deposit and Withdraw, so one failure reaches
				// every subscribed failure callback.
				WalletHandler.didFailEvent += onError;
				
				Call("balance");
			}
		}

		/// <summary>
		/// 預かり金入金処理
		/// </summary>
		/// <param name="itemId">ItemId.</param>
		/// <param name="onSuccess">CallBackOnSuccess.</param>
		/// <param name="onError">OnError.</param>
		public void Deposit(string itemId, System.Action<CurrencyInfo> onSuccess, System.Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				WalletHandler.didDepositEvent += onSuccess;
				WalletHandler.didFailEvent += onError;
				
				Call("deposit", new object[]{itemId});
			}
		}

		/// <summary>
		/// 預かり金出金処理
		/// </summary>
		/// <param name="productName">ProductName.</param>
		/// <param name="orderId">OrderId.</param>
		/// <param name="onSuccess">CallBackOnSuccess.</param>
		/// <param name="onError">OnError.</param>
		public void Withdraw(int amount, string productName, string orderId, System.Action<CurrencyInfo> onSuccess, System.Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				WalletHandler.didWithdrawEvent += onSuccess;
				WalletHandler.didFailEvent += onError;
				
				// The argument order amount, productName, orderId must match the native withdraw
				// signature; the amount goes across as an int.
				Call("withdraw", new object[]{amount, productName, orderId});
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		private void Call(string service)
		{
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.WalletService");
			// This overload passes no arguments and is used by Balance; the params overload below
			// handles the calls that carry arguments.
			classObject.CallStatic(service);
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.WalletService");
			classObject.CallStatic(service, args);
		}
	}
}
