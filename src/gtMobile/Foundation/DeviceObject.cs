
namespace gtMobile.Foundation
{
	/// <summary>
	/// A device found nearby over Bluetooth. Name is what the device advertises: the game's user
	/// id of its player.
	/// </summary>
	public class DeviceObject
	{
		public string Name;
	}
}
