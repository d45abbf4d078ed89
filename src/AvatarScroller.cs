/*
 * Two plain records for owned closet and interior items, each holding an id, a category, a
 * quantity and a giftable quantity.
 */
using UnityEngine;

public class KwMyAvatarClosetData
{
    public int Id;
    public int Quantity;
    public int GiftAbleQuatity;
    public string Category;
}

public class KwMyInteriorData
{
    public string Category;
    public int Id;
    public int Quantity;
    public int GiftAbleQuatity;
}
