
/// <summary>
/// Master-data record of a photo booth item ("photobooth" in master/all) and its price.
/// </summary>
public class KwPhotoBoothData
{
	public int Id;

	public string Type;

	public string Name;

	public int Level;

	public string Currency;

	public int Price;
}
