/// <summary>
/// Holds one shop's data: the scene it appears in, the ID reported when it is clicked, and its
/// regular-customer level and points.
/// </summary>
public class GameEventShopData{
	public string sceneName;	//ショップが出現するシーン
	public int shopID;			//ショップがクリックされた時に返すID

	public int regularnessLv;	//ショップの常連さんのレベル
	public int regularnessPoint;	//レベルアップに必要なポイント
	public GameEventShopData( string _sceneName, int _shopID, int _regularnessLv, int _regularnessPoint )
	{
		shopID = _shopID;
		sceneName = _sceneName;
		regularnessLv = _regularnessLv;
		regularnessPoint = _regularnessPoint;
	}
}
