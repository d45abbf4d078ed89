/*
 * Serializable struct holding a cloth's category, name and id; its constructor takes category,
 * name, id in that order.
 */
using System;

[Serializable]
public struct ClothModel
{
	public string name;

	public int id;

	public string category;

	public ClothModel(string _category, string _name, int _id)
	{
		this.category = _category;

		this.name = _name;
		this.id = _id;
	}
}
