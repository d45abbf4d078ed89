
/// <summary>
/// One entry of a help topic.
/// </summary>
public class KwHelpSubData
{
	public int Id;

	public string Title;

	public string Content;
}
