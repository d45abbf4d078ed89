
/// <summary>
/// A way from one map spot to another and its coin cost.
/// </summary>
public class KwMapConnection
{
	public int MapId;

	public int Coin;
}
