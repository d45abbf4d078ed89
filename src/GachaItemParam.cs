
/// <summary>
/// One item a gacha can give. rareType is "normal", "rare" or "premium"; a package bundles several
/// items.
/// </summary>
public class GachaItemParam
{
	public int Id;

	public string Type;

	public string rareType;

	public bool isPackage;
}
