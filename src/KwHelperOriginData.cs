
/// <summary>
/// One "faq" master-data row as it comes: a topic when ParentId is 0, otherwise an entry of the
/// topic ParentId.
/// </summary>
public class KwHelperOriginData
{
	public int Id;

	public int ParentId;

	public string Title;

	public string Note;
}
