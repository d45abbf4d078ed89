
/// <summary>
/// One item of a package; the fields carry the JSON names so JsonFx fills them.
/// </summary>
public class KwPackageContent
{
	public string type;

	public int id;

	public int amount;
}
