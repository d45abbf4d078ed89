using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// The tests may mark a purchase as paid (PurchaseMockService.SetPaid); nothing else can.
[assembly: InternalsVisibleTo("Game.Tests")]

namespace Sollevik
{
	/// <summary>
	/// The store, off the phone. Its products are those of the mock settings (sollevik-mock, Products).
	/// The product list needs a registered age (AgeVerificationMockService, else error 10104) and leaves
	/// out what would pass the monthly limit of the user's age.
	/// Billing is not here: a purchase answers unpaid (ErrorType.InvalidReceipt) unless a test has marked
	/// that product as paid (SetPaid). A paid purchase is deposited to the wallet (IWalletService.Deposit).
	/// </summary>
	public class PurchaseMockService : IPurchaseService
	{
		// Error code for a product list asked before the age is registered (DebugMenu tells it apart).
		public const int AgeNotVerified = 10104;

		// Products the store has been paid for and not yet delivered, as SetPaid marks them.
		private static List<string> paid = new List<string>();

		// The paid product Deliver is depositing: the only deposit the mock wallet takes.
		internal static string delivering;

		public void GetProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			AgeVerification verification = AgeVerificationMockService.Find(MockContext.CurrentGuid());
			if (verification == null) {
				if (onError != null) onError(new Error(AgeNotVerified, "The age is not verified"));
				return;
			}
			if (onSuccess != null) onSuccess(ToList(Purchasable(verification)));
		}

		public void GetAllProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(false, onError)) {
				return;
			}
			if (onSuccess != null) onSuccess(ToList(new List<Product>(Products())));
		}

		public void Create(string productId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			AgeVerification verification = AgeVerificationMockService.Find(guid);
			if (verification == null) {
				if (onError != null) onError(new Error(AgeNotVerified, "The age is not verified"));
				return;
			}
			Product product = Purchasable(verification).Find(p => p.ProductId == productId);
			if (product == null) {
				if (onError != null) onError(new Error(ErrorType.InvalidProduct, "The product cannot be bought: " + productId));
				return;
			}
			if (!paid.Remove(productId)) {
				Error unpaid = new Error(ErrorType.InvalidReceipt, "The store has not been paid for " + productId);
				unpaid.Payload["product_id"] = productId;
				if (onError != null) onError(unpaid);
				return;
			}
			Deliver(guid, product, onSuccess, onError);
		}

		/// <summary>
		/// Delivers the purchases the store has been paid for and that were not delivered.
		/// </summary>
		public void ResumePendingList()
		{
			string guid = MockContext.CurrentGuid();
			if (guid == null) {
				return;
			}
			foreach (string productId in paid.ToArray()) {
				Product product = FindProduct(productId);
				paid.Remove(productId);
				if (product == null) {
					continue;
				}
				Deliver(guid, product,
					info => Logger.Log("PurchaseMockService", "delivered " + productId),
					e => Logger.Log("PurchaseMockService", "cannot deliver " + productId + ": " + e));
			}
		}

		/// <summary>
		/// Marks a product as paid at the store, as a real payment would: the next Create of it succeeds.
		/// Only tests call this.
		/// </summary>
		internal static void SetPaid(string productId)
		{
			paid.Add(productId);
		}

		internal static Product FindProduct(string productId)
		{
			foreach (Product product in Products()) {
				if (product.ProductId == productId) {
					return product;
				}
			}
			return null;
		}

		private static Product[] Products()
		{
			MockConfig mock = ConfigUtility.GetMock();
			return mock == null || mock.Products == null ? new Product[0] : mock.Products;
		}

		/// <summary>
		/// The products whose price still fits in this month's limit of the user's age.
		/// </summary>
		private static List<Product> Purchasable(AgeVerification verification)
		{
			int left = AgeVerificationMockService.MonthlyLimit(verification) - verification.MonthlyTotalPayment;
			List<Product> products = new List<Product>();
			foreach (Product product in Products()) {
				if (product.Payment <= left) {
					products.Add(product);
				}
			}
			return products;
		}

		private static ModelList<Product> ToList(List<Product> products)
		{
			return new ModelList<Product>() { List = products.ToArray(), TotalCount = products.Count };
		}

		/// <summary>
		/// Deposits a paid product to the wallet and counts its price in the month's payments. A purchase
		/// that could not be deposited stays paid and pending (ResumePendingList).
		/// </summary>
		private static void Deliver(string guid, Product product, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			delivering = product.ProductId;
			try {
				Service.GetService<IWalletService>().Deposit(product.ProductId, (info) => {
					AgeVerificationMockService.AddPayment(guid, product.Payment);
					if (onSuccess != null) onSuccess(info);
				}, (error) => {
					paid.Add(product.ProductId);
					if (onError != null) onError(error);
				});
			} finally {
				delivering = null;
			}
		}
	}
}
