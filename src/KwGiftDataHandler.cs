/*
 * Parses a decoded gift-list response: a dictionary with a required total count and an optional
 * array under "data". Each array entry becomes a gift record. Sender name, NPC id and thumb stamp
 * are copied only when present. The total is passed back through the out parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KwGiftDataHandler
{

    public static List<KwGiftData> GetGiftData(object jsonContent, out int totalItem)
	{
		List<KwGiftData> giftList = new List<KwGiftData>();


		var giftData = (Dictionary<string,object>) jsonContent;

		// totalItem is set before the data check, so a response with a count but no data returns
		// that count and an empty list.
		totalItem = Convert.ToInt32 (giftData ["total_items"]);
		if(giftData.ContainsKey("data")) {
			var data = (Dictionary<string,object>[])giftData["data"];	//contents

			foreach(var item in data) {
				KwGiftData gift = new KwGiftData();

				gift.Id  = Convert.ToInt32(item["id"]);
				gift.From  = Convert.ToInt32(item["from"]);
				gift.To  = Convert.ToInt32(item["to"]);

				if(item.ContainsKey("sender_name")) {
					gift.SenderName  = Convert.ToString(item["sender_name"]);
				}


				// When npc_id is absent, NPCId stays 0.
				if(item.ContainsKey("npc_id")) {
					gift.NPCId = Convert.ToInt32(item["npc_id"]);
				}
				
				gift.Type  = Convert.ToString(item["type"]);
				gift.ItemId  = Convert.ToInt32(item["item_id"]);//item id
				gift.ItemName  = Convert.ToString(item["name"]);//item name
				gift.Quantity  = Convert.ToInt32(item["quantity"]);
				gift.Route = Convert.ToString(item["route"]);
				gift.Comment = Convert.ToString(item["comment"]);
				gift.Status = Convert.ToString(item["status"]);
				gift.ReturnId = Convert.ToInt32(item["return_id"]);
				gift.CreatedAt = Convert.ToUInt32(item["created_at"]);
				gift.UpdatedAt = Convert.ToUInt32(item["deleted_at"]);


                if (item.ContainsKey("thumb_last"))
                {
                    gift.ThumbLast = Convert.ToUInt32(item["thumb_last"]);
                }
				
				giftList.Add(gift);
			}
		}			

		return giftList;
	}
}
