/*
 * Keeps an in-memory balance per user guid and answers balance, deposit and withdraw requests
 * against it through the callbacks, with no network. Each request first lets MockContext.Fails
 * report a simulated error and stop; otherwise the current user's balance is found or created,
 * changed in place, and a copy is handed out. Currency is recomputed as paid plus free after each
 * change.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Each user's wallet, off the phone: paid currency comes in by Deposit only for a paid purchase of a
	/// product of the mock settings (the one PurchaseMockService is delivering after its paid check),
	/// Withdraw spends free currency first, then paid.
	/// </summary>
	public class WalletMockService : IWalletService
	{
		/// <summary>
		/// Static, so every instance shares these balances for as long as the process runs.
		/// </summary>
		private static Dictionary<string, Balance> balances = new Dictionary<string, Balance>();

		public void Balance(Action<Balance> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (onSuccess != null) onSuccess(Copy(Find(MockContext.CurrentGuid())));
		}

		public void Deposit(string itemId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			// Only the item PurchaseMockService is delivering right now can be deposited; any
			// other id is refused as an invalid receipt.
			if (PurchaseMockService.delivering != itemId) {
				if (onError != null) onError(new Error(ErrorType.InvalidReceipt, "No paid purchase of " + itemId));
				return;
			}
			Product product = PurchaseMockService.FindProduct(itemId);
			if (product == null) {
				if (onError != null) onError(new Error(ErrorType.InvalidProduct, "No product " + itemId));
				return;
			}
			Balance balance = Find(MockContext.CurrentGuid());
			balance.PaidCurrency += product.Currency;
			balance.Currency = balance.PaidCurrency + balance.FreeCurrency;
			CurrencyInfo info = new CurrencyInfo() {
				Operation = "deposit",
				Currency = new CurrencyInfoModel.Currency() { FreeQuantity = 0, PaidQuantity = product.Currency },
				Payment = new CurrencyInfoModel.Payment() { FreeQuantity = 0, PaidQuantity = 0 },
				Balance = Copy(balance)
			};
			if (onSuccess != null) onSuccess(info);
		}

		public void Withdraw(int amount, string productName, string orderId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (amount <= 0) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "The amount must be above 0"));
				return;
			}
			Balance balance = Find(MockContext.CurrentGuid());
			// An amount above the total is refused whole, and nothing is taken.
			if (balance.Currency < amount) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "The balance is too small"));
				return;
			}
			// For example, free 30, paid 100 and amount 50: free takes 30 and paidPart is 20,
			// leaving free 0, paid 80 and Currency 80, and the payment reports 30 and 20.
			int free = Math.Min(amount, balance.FreeCurrency);
			int paidPart = amount - free;
			balance.FreeCurrency -= free;
			balance.PaidCurrency -= paidPart;
			balance.Currency = balance.PaidCurrency + balance.FreeCurrency;
			CurrencyInfo info = new CurrencyInfo() {
				Operation = "withdraw",
				Currency = new CurrencyInfoModel.Currency() { FreeQuantity = 0, PaidQuantity = 0 },
				Payment = new CurrencyInfoModel.Payment() { FreeQuantity = free, PaidQuantity = paidPart },
				Balance = Copy(balance)
			};
			if (onSuccess != null) onSuccess(info);
		}

		private static Balance Find(string guid)
		{
			Balance balance;
			// A guid seen for the first time gets a zero balance, stored at once.
			if (!balances.TryGetValue(guid, out balance)) {
				balance = new Balance() { Guid = guid, AppId = MockContext.AppId() };
				balances[guid] = balance;
			}
			return balance;
		}

		private static Balance Copy(Balance balance)
		{
			// Callers get a fresh object, so changing it does not touch the stored balance.
			return new Balance() {
				Guid = balance.Guid,
				AppId = balance.AppId,
				Currency = balance.Currency,
				PaidCurrency = balance.PaidCurrency,
				FreeCurrency = balance.FreeCurrency
			};
		}
	}
}
