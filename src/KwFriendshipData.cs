
/// <summary>
/// Master-data record of a friendship level between players ("friendship" in master/all).
/// </summary>
public class KwFriendshipData
{
	public int FriendshipLevel;

	public int MaxPoint;

	public bool IsTop;

	public string FriendType;
}
