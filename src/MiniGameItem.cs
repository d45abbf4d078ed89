/*
 * Defines the string keys for item types and for avatar and interior categories, a per-ID item
 * count store, and a dictionary of item metadata. In ItemManagerBase, SetItemCount keeps only
 * positive counts: a count of zero or less removes the entry, and GetItemCount reports a missing
 * entry as 0. ItemDataDic stores ItemData by ID, replacing on add, and filters entries by
 * category. The avatar and interior managers and item classes add no members.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemType
{
	public const string Avatar = "avatar";
	public const string Interior = "interior";
	public const string Package = "package";
	public const string Energy = "energy";
	public const string Cash = "cash";
	public const string Diamond = "diamond";
	public const string Xp = "xp";
	public const string Fans = "fans";

	/// <summary>
	/// Only the avatar and interior types are excluded, so any other string, including an unknown
	/// type or null, counts as currency; "cash" and "fans" both return true.
	/// </summary>
	public static bool IsGameCurrency(string itemType)
	{
		if (ItemType.Avatar == itemType
			|| ItemType.Interior == itemType)
		{
			return false;
		}
		return true;
	}
}

public class AvatarCategory
{
	public const string Hair = "hair";
	public const string Eye = "eye" ;
	public const string Mouth = "mouth" ;
	public const string Nose = "nose" ;
	public const string Cheek = "cheek" ;
	public const string Mole = "mole" ;
	public const string Facedeco1 = "facedeco1" ;
	public const string Facedeco2 = "facedeco2" ;
	public const string Facedeco3 = "facedeco3" ;
	public const string Nail = "nail" ;
	public const string Onepiece = "onepiece" ;
	public const string Inner = "inner" ;
	public const string Tops = "tops" ;
	public const string Salopette = "salopette" ;
	public const string Outer = "outer" ;
	public const string Skirt = "skirt" ;
	public const string Pants = "pants" ;
	public const string Hat1 = "hat1" ;
	public const string Hat2 = "hat2" ;
	public const string Hat3 = "hat3" ;
	public const string Shoes = "shoes" ;
	public const string Bag = "bag" ;
	public const string BagRight = "bag_right";
	public const string BagLeft = "bag_left";
	public const string BelongingsRight = "belongings_right";
	public const string BelongingsLeft = "belongings_left";
	public const string Mouthgoods = "mouthgoods" ;
	public const string Tail = "tail" ;
	public const string Wing = "wing" ;
	public const string Glasses = "glasses" ;
	public const string Belt = "belt" ;
	public const string Muffler = "muffler" ;
	public const string Glove = "glove" ;
	public const string Legwear1 = "legwear1" ;
	public const string Legwear2 = "legwear2" ;
	public const string Necklace = "necklace" ;
	public const string Pierce = "pierce" ;
	public const string Bracelet = "bracelet" ;
	public const string Ring = "ring" ;
	public const string Bodypaint = "bodypaint";

	public const string BodyColor = "bc";
}

public class InteriorCategory
{
	public const string Wall = "wall" ;
	public const string Floor = "floor" ;
	public const string FloorItem1 = "flooritem1" ;
	public const string FloorItem2 = "flooritem2" ;
	public const string WallItem1 = "wallitem1" ;
	public const string WallItem2 = "wallitem2" ;
	public const string WallItemL = "walliteml" ;
	public const string WallItemR = "wallitemr" ;
}

public class ItemManagerBase : Dictionary<int, ItemBase>
{
	public void Init() {
	}
	/// <summary>
	/// Subclasses may override this factory to supply their own ItemBase type, and CreateItem(int)
	/// sets the ID on whatever it returns.
	/// </summary>
	public virtual ItemBase CreateItem() { return new ItemBase(); }
	public ItemBase CreateItem(int itemID) { ItemBase item = CreateItem();  item.ID = itemID; return item; }

	public int GetItemCount(int itemID) {
		// A key that maps to null also yields 0.
		if (ContainsKey(itemID)) {
			var item = this[itemID];
			if (item != null) {
				return item.Count;
			}
		}
		return 0;
	}
	public void SetItemCount(int itemID, int newCount) {
		// IDs of zero or below are rejected with a log message, and the store is left unchanged.
		if (itemID <= 0) {
			gtLogger.Log("SetItemCount get error itemID:" + itemID);
			return;
		}
		ItemBase item;
		if (ContainsKey(itemID)) {
			item = this[itemID];
		} else {
			// A missing ID gets a fresh item here; if newCount is zero or less it is removed again
			// below, so no entry is left.
			item = CreateItem(itemID);
			this[itemID] = item;
		}
		item.Count = newCount;
		if(newCount <= 0) {
			Remove(itemID);
		}
	}
	public int ChangeItemCount(int itemID, int addCount = 1) {
		if (itemID <= 0) {
			gtLogger.Log("ChangeItemCount get error itemID:" + itemID);
			return 0;
		}
		int current = GetItemCount(itemID);
		// The sum is clamped at zero. With 3 held, adding -5 gives 0, so the entry is removed and
		// 0 is returned; adding 2 gives 5.
		if ((current + addCount) < 0) {
			current = 0;
		} else {
			current += addCount;
		}
		SetItemCount(itemID, current);
		// Returns the clamped count, or 0 for a rejected ID, the same value a removed entry
		// reports.
		return current;
	}
}

public class ItemData
{
	public ItemData() {}
	/// <summary>
	/// Each constructor sets a different subset of fields, and the rest keep their defaults of 0,
	/// null or false.
	/// </summary>
	public ItemData(int _id, string _name, string _itemType, string _category, int _index) {
		id = _id;
		name = _name;
		itemType = _itemType;
		category = _category;
		index = _index;
	}
	public ItemData(int _id, string _name, string _itemType, string _category, bool _isCMUnlock, int _level)
	{
		id = _id;
		name = _name;
		itemType = _itemType;
		category = _category;
		isCMUnlock = _isCMUnlock;
		level = _level;
	}
	public ItemData(int _id, string _name, string _itemType, string _category, int _index, int _quantity, int _giftAbleQuantity) {
		id = _id;
		name = _name;
		itemType = _itemType;
		category = _category;
		index = _index;
		quantity = _quantity;
		giftAbleQuantity = _giftAbleQuantity;
	}

	public int id;
	public string name;
	public string itemType;
	public string category;
	public int index;

	public int quantity;
	public int giftAbleQuantity;

	public bool isCMUnlock;
	public int level;

	/// <summary>
	/// These properties wrap the public fields; giftAbleQuantity, isCMUnlock and level have no
	/// property and are read through the fields.
	/// </summary>
	public int ID { get { return id; } set { id = value; } }
	public string Name { get { return name; } set { name = value; } }
	public string ItemType { get { return itemType; } set { itemType = value; } }
	public string Category { get { return category; } set { category = value; } }
	public int Index { get { return index; } set { index = value; } }

	public int Quantity { get { return quantity; } set { quantity = value; } }
}

public class ItemDataDic : Dictionary<int, ItemData>
{
	public ItemDataDic() : base() {}

	public ItemData GetItemData(int id) {
		if (ContainsKey(id)) {
			return this[id];
		} else {
			return null;
		}
	}

	public void AddItemData(ItemData itemData) {
		// Removing and then assigning acts as a plain overwrite: a later entry with the same ID
		// replaces the earlier one.
		if (ContainsKey(itemData.ID)) {
			Remove(itemData.ID);
		}
		this[itemData.ID] = itemData;
	}

	/// <summary>
	/// Scans every entry and compares Category with ==, so matching is exact and case-sensitive; no
	/// match gives an empty list rather than null.
	/// </summary>
	public List<ItemData> GetCategoryItemData(string category) {
		List<ItemData> retArray = new List<ItemData>();

		foreach(var tempDicItem in this) {
			if (tempDicItem.Value.Category == category) {
				retArray.Add(tempDicItem.Value);
			}
		}

		return retArray;
	}
}

/// <summary>
/// Inherits all counting behaviour unchanged, including the default CreateItem.
/// </summary>
public class AvatarItemManager : ItemManagerBase
{
}

public class InteriorItemManager : ItemManagerBase
{
}

public class AvatarItem : ItemBase
{

}

public class InteriorItem : ItemBase
{

}
