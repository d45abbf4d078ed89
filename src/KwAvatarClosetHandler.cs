/*
 * Turns a decoded JSON array of item dictionaries into closet records, reading id, quantity and
 * giftable quantity from each entry.
 */
using System.Collections.Generic;
using System;

public class KwAvatarClosetHandler
{
    public static List<KwMyAvatarClosetData> GetListAvatarCloset(string category, object jsonContent)
    {
        var listAvatarCloset = new List<KwMyAvatarClosetData>();

        // The cast only succeeds when jsonContent is a dictionary array, and each entry must hold
        // all three keys or the indexer throws.
        var data = (Dictionary<string, object>[])jsonContent;

        foreach (var closetEntry in data)
        {
            var avatarCloset = new KwMyAvatarClosetData();


            avatarCloset.Id = Convert.ToInt32(closetEntry["id"]);
            avatarCloset.Quantity = Convert.ToInt32(closetEntry["quantity"]);
            avatarCloset.GiftAbleQuatity = Convert.ToInt32(closetEntry["giftable_quantity"]);
            listAvatarCloset.Add(avatarCloset);
        }

        return listAvatarCloset;
    }
}
