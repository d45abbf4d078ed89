using System.Collections.Generic;

/// <summary>
/// The item categories one category tab lists, in display order (for example the "face" tab's
/// eye, mouth, nose, ...).
/// </summary>
public class ItemCategoryTabTypeList : List<string>
{
	public ItemCategoryTabTypeList(IEnumerable<string> categories) : base(categories)
	{
	}
}
