using System.Collections.Generic;

/// <summary>
/// The settings of a gacha feature, read from its KwFeatureData.Params: the price in diamonds, the
/// button sprites and the items it can give.
/// </summary>
public class KwFeatureParamGachaData
{
	public int Diamond;

	public string BtnDetail;

	public string BtnGachaCircle;

	public string BtnGachaText;

	public List<GachaItemParam> LstGachaItemParam;
}
