
/// <summary>
/// Master-data record of a player level ("level" in master/all): the xp it takes, the energy cap
/// (Vitality) and what reaching it gives.
/// </summary>
public class KwLevelData
{
	public int LevelId;

	public int Xp;

	public int Vitality;

	public int GiveXp;

	public int GiveEnergy;

	public int GiveCash;

	public int GiveDiamond;
}
