
/// <summary>
/// Master-data record of a ready-made avatar ("randomavatar" in master/all); AvatarJson is slot
/// name to item id as JSON.
/// </summary>
public class KwAvatarRandom
{
	public int Id;

	public string AvatarJson;
}
