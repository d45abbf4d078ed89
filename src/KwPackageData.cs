
/// <summary>
/// Master-data record of an item package ("package" in master/all) and what it holds.
/// </summary>
public class KwPackageData
{
	public int id;

	public string name;

	public KwPackageContent[] param;
}
