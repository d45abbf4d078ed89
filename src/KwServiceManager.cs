/*
 * Initializes the Bluetooth, avatar, user-data and room services once, in that order; later calls
 * return at once.
 */
using UnityEngine;
public class KwServiceManager
{
	static bool initialized = false;
	public static void Initialize()
	{
		if (initialized)
			return;
		KwBluetoothManager.InitializeManager();
		AvatarService.Initialize();
		KwUserDataService.Initialize();
		RoomService.Initilalize();
		initialized = true;
	}
}
