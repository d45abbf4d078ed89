
/// <summary>
/// Master-data record of an NPC ("npc" in master/all). AvatarData is the NPC's avatar as a JSON
/// string of slot name to item id; motion holds the motion ids.
/// </summary>
public class KwNPCData
{
	public int Id;

	public string Name;

	public string Job;

	public int Rank;

	public bool IsFemale;

	public string AvatarData;

	public int[] motion;
}
