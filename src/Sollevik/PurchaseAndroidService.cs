/*
 * Forwards store requests to the native PurchaseService class, and PurchaseHandler's static events
 * carry the answers back. Each call subscribes its callbacks first. Off Android nothing happens
 * and no callback is called.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Purchaseサービス (購入はGoogle Playの課金を通る)
	/// </summary>
	public class PurchaseAndroidService : IPurchaseService
	{
		public void GetProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				PurchaseHandler.didGetProductListEvent += onSuccess;
				PurchaseHandler.didFailEvent += onError;
				
				Call("getProductList");
			}
		}

		public void GetAllProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Both product-list calls report on the same didGetProductListEvent.
				PurchaseHandler.didGetProductListEvent += onSuccess;
				PurchaseHandler.didFailEvent += onError;
				
				Call("getAllProductList");
			}
		}

		public void Create(string productId, Action<CurrencyInfo> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// The product id is recorded on PurchaseHandler before the native call. The
				// currency code passed along is whatever PurchaseHandler.currencyCode holds at
				// that moment.
				PurchaseHandler.currentProductId = productId;
				PurchaseHandler.didCreateEvent += onSuccess;
				PurchaseHandler.didFailEvent += onError;
				
				Call("create", new object[]{productId, PurchaseHandler.currencyCode});
			}
		}

		public void ResumePendingList()
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Takes no callbacks and subscribes none to PurchaseHandler.
				Call("resumePendingList");
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.PurchaseService");
			classObject.CallStatic(service, args);
		}
	}
}
