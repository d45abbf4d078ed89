using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads the photo booth items the player owns out of photobooth/usable: an array of objects with
/// "id", "quantity" and "giftable_quantity".
/// </summary>
public class KwPhotoBoothHandler
{
	public static List<KwMyPhotoBoothData> GetListPhotoBooth(object jsonContent)
	{
		List<KwMyPhotoBoothData> photoBooths = new List<KwMyPhotoBoothData>();
		foreach (object entry in (IEnumerable)jsonContent)
		{
			Dictionary<string, object> item = (Dictionary<string, object>)entry;
			KwMyPhotoBoothData data = new KwMyPhotoBoothData();
			data.Id = Convert.ToInt32(item["id"]);
			data.Quantity = Convert.ToInt32(item["quantity"]);
			data.GiftAbleQuatity = Convert.ToInt32(item["giftable_quantity"]);
			photoBooths.Add(data);
		}
		return photoBooths;
	}
}
