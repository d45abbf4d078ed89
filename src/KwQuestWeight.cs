
/// <summary>
/// Master-data record ("quest_weight" in master/all): the lot weights of the quest categories for a
/// player level. The fields carry the JSON names so JsonFx fills them.
/// </summary>
public class KwQuestWeight
{
	public int level;

	public int main;

	public int daily;

	public int date;

	public int feature;
}
