using System.Collections.Generic;
using Sollevik;

namespace App.Model.Master
{
	/// <summary>
	/// Turns the SDK's product list into the app's products.
	/// </summary>
	public static class AppProducts
	{
		public static List<AppProduct> ConvertToAppProducts(ModelList<Product> productList)
		{
			List<AppProduct> appProducts = new List<AppProduct>();
			foreach (Product product in productList.List)
			{
				AppProduct appProduct = new AppProduct();
				appProduct.Name = product.Name;
				appProduct.Payment = product.Payment;
				appProducts.Add(appProduct);
			}
			return appProducts;
		}
	}
}
