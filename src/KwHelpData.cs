using System.Collections.Generic;

/// <summary>
/// A help topic with its entries, built from the "faq" master data.
/// </summary>
public class KwHelpData
{
	public int Id;

	public string Title;

	public List<KwHelpSubData> LstSubHelpData;
}
