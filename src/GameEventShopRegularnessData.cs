/// <summary>
/// Pairs a regular-customer level with the share needed for the next.
/// </summary>
public class GameEventShopRegularnessData{
	public int regularness;	//常連さんのレベル
	public int point;	//次の常連さんに必要なシェア
	public GameEventShopRegularnessData( int _regularness, int _point )
	{
		regularness = _regularness;
		point = _point;
	}
}
