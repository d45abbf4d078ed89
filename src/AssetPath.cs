
/// <summary>
/// Folders of the downloaded assets under AssetDownloader.RootDirectory.
/// </summary>
public static class AssetPath
{
	/// <summary>
	/// The folder of the thumbnails of an item type: "avatar" gives "Avatar", "interior" gives
	/// "Interior".
	/// </summary>
	public static string GetItemThumbFolder(string itemType)
	{
		return char.ToUpperInvariant(itemType[0]) + itemType.Substring(1);
	}
}
