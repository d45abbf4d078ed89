
/// <summary>
/// A partner in a running project, as global/sync sends it: its type, id and scene.
/// </summary>
public class KwProjectPartner
{
	public string type;

	public int uid;

	public string scene_name;
}
