using System;
using System.Collections.Generic;
using BestHTTP;
using Sollevik.SollevikRestAPI;

namespace Sollevik
{
	/// <summary>
	/// The signed-in user's wallet at the platform (the URL of sollevik-web), off the phone.
	/// </summary>
	public class WalletWebService : IWalletService
	{
		public void Balance(Action<Balance> onSuccess, Action<Error> onError)
		{
			RestClient.Send<Balance>(HTTPMethods.Get, "/wallet/balance", null, CurrentSession(), onSuccess, onError);
		}

		/// <summary>
		/// Puts in the paid currency of a product (itemId) that was paid for.
		/// </summary>
		public void Deposit(string itemId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["item_id"] = itemId;
			RestClient.Send<CurrencyInfo>(HTTPMethods.Post, "/wallet/deposit", fields, CurrentSession(), onSuccess, onError);
		}

		public void Withdraw(int amount, string productName, string orderId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["amount"] = amount.ToString();
			fields["product_name"] = productName;
			fields["order_id"] = orderId;
			RestClient.Send<CurrencyInfo>(HTTPMethods.Post, "/wallet/withdraw", fields, CurrentSession(), onSuccess, onError);
		}

		private static Session CurrentSession()
		{
			return Service.GetService<IPlatform>().GetSession();
		}
	}
}
