
/// <summary>
/// Master-data record of a shop item ("shop" in master/all). Type is "avatar", "interior",
/// "energy" or "cash"; ItemId is the item sold and Amount the quantity of a currency pack. An item
/// is priced in diamonds when Diamond is set, otherwise in coins.
/// </summary>
public class KwShopItemData
{
	public int Id;

	public string Type;

	public int ItemId;

	public int Cash;

	public int Diamond;

	public int Amount;

	public int Order;

	public int Level;

	public int Rank;

	public bool CMUnLock;

	/// <summary>
	/// The currency the item is paid in: "diamond" or "cash".
	/// </summary>
	public string GetAmountType()
	{
		if (Diamond > 0)
		{
			return "diamond";
		}
		return "cash";
	}

	/// <summary>
	/// The price in the currency GetAmountType names.
	/// </summary>
	public int GetPrice()
	{
		if (Diamond > 0)
		{
			return Diamond;
		}
		return Cash;
	}
}
