
/// <summary>
/// Master-data item: what avatar parts and interiors have in common. KwMasterData.GetItemDataById
/// returns one by item type ("avatar" or "interior") and id.
/// </summary>
public class KwItemData
{
	public int Id;

	public string Name;

	public string Category;

	public string Type;
}
