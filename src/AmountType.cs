/// <summary>
/// String constants naming five amount kinds: cash, xp, diamond, project and energy.
/// </summary>
public class AmountType
{
	public const string Cash = "cash";

	public const string XP = "xp";

	public const string DIAMOND = "diamond";

	public const string PROJECT = "project";

	public const string ENERGY = "energy";
}
