/*
 * Static wrapper that forwards purchase calls to the IPurchaseService resolved from
 * Sollevik.Service once, when the class is first used. Product lists are converted to AppProduct
 * models before they reach onSuccess, while Create passes its callbacks straight through.
 */
using System.Collections.Generic;
using Sollevik;

namespace App.Service
{
	public static class PurchaseService
	{
		private static IPurchaseService purchaseService = Sollevik.Service.GetService<IPurchaseService>();

	    public static void GetProductList(System.Action<List<Model.Master.AppProduct>> onSuccess, System.Action<Error> onError)
	    {
	        purchaseService.GetProductList(
                productList =>
	            {
	                onSuccess(Model.Master.AppProducts.ConvertToAppProducts(productList));
	            }, error =>
	            {
	                onError(error);
	            });
	    }

	    public static void Create(string productId, System.Action<CurrencyInfo> didCreate, System.Action<Error> didFail)
	    {
	        purchaseService.Create(productId, didCreate, didFail);
	    }
	}
}
