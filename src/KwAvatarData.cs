
/// <summary>
/// Master-data record of an avatar part ("avatar" in master/all). Category is the slot it is worn
/// in.
/// </summary>
public class KwAvatarData : KwItemData
{
	public string Motion;
}
