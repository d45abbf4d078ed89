using UnityEngine;

/// <summary>
/// Avatar category item data.
/// </summary>
public class AvatarCategoryItemData
{
	private string category;

	private int id;

	/// <summary>
	/// Both values are fixed at construction and exposed read-only.
	/// </summary>
	public AvatarCategoryItemData(string _category, int _id)
	{
		this.category = _category;
		this.id = _id;
	}

	/// <summary>
	/// Gets the category.
	/// </summary>
	public string Category
	{
		get
		{
			return this.category;
		}
	}

	/// <summary>
	/// Gets the index.
	/// </summary>
	public int ID
	{
		get
		{
			return this.id;
		}
	}
}
