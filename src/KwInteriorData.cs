
/// <summary>
/// Master-data record of a room interior ("interior" in master/all). Category is the room slot it
/// is put in.
/// </summary>
public class KwInteriorData : KwItemData
{
}
