/*
 * Holds one owned interior item's counts as read from the server.
 */
using UnityEngine;
using MiniJSON;
using pellaNo.Manager;


public class OwndInteriorData
{
	public int id;
	public int quantity;
	public int giftable_quantity;
	public int put_quantity;

	public int Puttable_Quantity {
		get {
			// Counts items not yet placed. For example, 5 owned with 2 placed gives 3.
			return quantity - put_quantity;
		}
	}
}
