using System.Collections.Generic;

/// <summary>
/// The category tabs of the item lists (customize, shop, gift) per item type, and the item
/// categories each tab lists. The first tab of an item type is the one a list opens on.
/// </summary>
public class ItemCategoryTabTypeManager
{
	private static ItemCategoryTabTypeManager instance;

	public static ItemCategoryTabTypeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ItemCategoryTabTypeManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// item type -> tab type -> categories, tabs in display order.
	/// </summary>
	private readonly Dictionary<string, List<KeyValuePair<string, ItemCategoryTabTypeList>>> tabTypes = new Dictionary<string, List<KeyValuePair<string, ItemCategoryTabTypeList>>>();

	private ItemCategoryTabTypeManager()
	{
		AddTab(ItemType.Avatar, "hair", AvatarCategory.Hair);
		AddTab(ItemType.Avatar, "face",
			AvatarCategory.Eye, AvatarCategory.Mouth, AvatarCategory.Nose, AvatarCategory.Cheek, AvatarCategory.Mole,
			AvatarCategory.Facedeco1, AvatarCategory.Facedeco2, AvatarCategory.Facedeco3, AvatarCategory.Nail, AvatarCategory.Bodypaint);
		AddTab(ItemType.Avatar, "tops",
			AvatarCategory.Onepiece, AvatarCategory.Inner, AvatarCategory.Tops, AvatarCategory.Salopette, AvatarCategory.Outer);
		AddTab(ItemType.Avatar, "bottoms",
			AvatarCategory.Skirt, AvatarCategory.Pants, AvatarCategory.Legwear1, AvatarCategory.Legwear2);
		AddTab(ItemType.Avatar, "shoes", AvatarCategory.Shoes);
		AddTab(ItemType.Avatar, "accessory",
			AvatarCategory.Hat1, AvatarCategory.Hat2, AvatarCategory.Hat3, AvatarCategory.Glasses, AvatarCategory.Pierce,
			AvatarCategory.Necklace, AvatarCategory.Muffler, AvatarCategory.Belt, AvatarCategory.Glove, AvatarCategory.Bracelet,
			AvatarCategory.Ring, AvatarCategory.Mouthgoods);
		AddTab(ItemType.Avatar, "bag",
			AvatarCategory.Bag, AvatarCategory.BagRight, AvatarCategory.BagLeft, AvatarCategory.BelongingsRight,
			AvatarCategory.BelongingsLeft, AvatarCategory.Tail, AvatarCategory.Wing);

		AddTab(ItemType.Interior, "wall",
			InteriorCategory.Wall, InteriorCategory.WallItem1, InteriorCategory.WallItem2, InteriorCategory.WallItemL, InteriorCategory.WallItemR);
		AddTab(ItemType.Interior, "floor",
			InteriorCategory.Floor, InteriorCategory.FloorItem1, InteriorCategory.FloorItem2);
	}

	private void AddTab(string itemType, string tabType, params string[] categories)
	{
		List<KeyValuePair<string, ItemCategoryTabTypeList>> tabs;
		if (!tabTypes.TryGetValue(itemType, out tabs))
		{
			tabs = new List<KeyValuePair<string, ItemCategoryTabTypeList>>();
			tabTypes.Add(itemType, tabs);
		}
		tabs.Add(new KeyValuePair<string, ItemCategoryTabTypeList>(tabType, new ItemCategoryTabTypeList(categories)));
	}

	/// <summary>
	/// Categories of the tab, or null when the item type has no such tab.
	/// </summary>
	public ItemCategoryTabTypeList GetTabTypeList(string itemType, string categoryTabType)
	{
		List<KeyValuePair<string, ItemCategoryTabTypeList>> tabs;
		if (itemType == null || !tabTypes.TryGetValue(itemType, out tabs))
		{
			return null;
		}
		foreach (KeyValuePair<string, ItemCategoryTabTypeList> tab in tabs)
		{
			if (tab.Key == categoryTabType)
			{
				return tab.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// The tab a list of this item type opens on, or null for an unknown type.
	/// </summary>
	public string GetFirstTabType(string itemType)
	{
		List<KeyValuePair<string, ItemCategoryTabTypeList>> tabs;
		if (itemType == null || !tabTypes.TryGetValue(itemType, out tabs) || tabs.Count == 0)
		{
			return null;
		}
		return tabs[0].Key;
	}
}
