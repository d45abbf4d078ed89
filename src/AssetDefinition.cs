
/// <summary>
/// One entry of the asset list (ExternalAssetsList.txt): the asset's path under the local root
/// directory, the address to download it from, its version, its hash as the list gives it, its
/// size and what kind of file it is. The hash tells a changed asset from the one already here.
/// </summary>
public class AssetDefinition
{
	public string Path;

	public string Url;

	public int Version;

	public string Hash;

	public long Size;

	public AssetType Type;

	public AssetDefinition(string path, string url, int version, string hash, long size, AssetType type)
	{
		Path = path;
		Url = url;
		Version = version;
		Hash = hash;
		Size = size;
		Type = type;
	}
}
