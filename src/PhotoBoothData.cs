/*
 * Plain record for one photo booth item, holding its ID, category, name, file name, currency type,
 * price and unlock level, each exposed through a read-write property.
 */
using UnityEngine;

public class PhotoBoothData
{
	private int dataID;
	private string category;
	private string name;
	private string fileName;
	private string amountType;
	private int    price;
	private int	   unlockLevel;

	public PhotoBoothData (int _dataID, string _category, string _name, string _fileName, string _amountType, int _price, int _unlockLevel)
	{
		dataID = _dataID;
		category = _category;
		name = _name;
		fileName =  _fileName;
		amountType = _amountType;
		price = _price;
		unlockLevel = _unlockLevel;
	}

	public int DataID 
	{
		set {
			dataID =  value;
		}
		get {
			return dataID;
		}
	}

	public string Category 
	{
		set {
			category = value;
		}
		get {
			return category;
		}
	}
	
	public string Name 
	{
		set {
			name =  value;
		}
		get {
			return name;
		}
	}

	public string FileName 
	{
		set {
			fileName = value;
		}
		get {
			return fileName;
		}
	}

	public string AmountType 
	{
		set {
			amountType = value;
		}
		get {
			return amountType;
		}
	}

	public int Price 
	{
		set {
			price = value;
		}
		get {
			return price;
		}
	}
	
	public int UnlockLevel
	{
		set {
			 unlockLevel = value;
		}
		get {
			return unlockLevel;
		}
	}
	
	/// <summary>
	/// Items priced 0 or less are gated by level; e.g. price 0 returns true here and false from
	/// CheckUseableByBuy, since the two checks are exact opposites.
	/// </summary>
	public bool CheckUseableByLevel()
	{
		if (Price <= 0) {
			return true;
		}
		return false;
	}

	public bool CheckUseableByBuy()
	{
		if (Price > 0) {
			return true;
		}
		return false;
	}
}
