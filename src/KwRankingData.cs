
/// <summary>
/// Master-data record of a fan rank ("rank" in master/all). A player holds the rank while the fan
/// count is below MaxFan; reaching the rank gives the reward.
/// </summary>
public class KwRankingData
{
	public int RankId;

	public int MaxFan;

	public string RewardType;

	public int RewardId;

	public int RewardAmount;
}
