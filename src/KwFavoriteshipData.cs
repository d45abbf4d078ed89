
/// <summary>
/// Master-data record of a favour level with an NPC of a rank ("favoriteship" in master/all) and
/// the bonus it gives.
/// </summary>
public class KwFavoriteshipData
{
	public int Rank;

	public int FavoriteshipLevel;

	public int MaxPoint;

	public string FavoriteType;

	public int BonusCash;

	public int BonusFans;

	public int BonusEnergy;

	public int BonusDiamond;
}
