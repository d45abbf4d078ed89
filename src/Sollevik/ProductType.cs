/*
 * String constants for product kinds; Generator gives mock products Consumable.
 */
using UnityEngine;

namespace Sollevik {
	/// <summary>
	/// Product type.
	/// </summary>
	public class ProductType {
		public const string Consumable = "consumable";
		public const string NonConsumable = "non-consumable";
		public const string Subscription = "subscription";
	}
}
