// Stands in for the phone's Bluetooth radio, which KwBluetoothManager scans with. There is no
// radio here: a scan finds exactly the devices a test has put in range with Add, and none
// otherwise.
using System.Collections.Generic;

namespace gtMobile.Foundation
{
	public static class BluetoothRadio
	{
		private static readonly List<DeviceObject> devicesInRange = new List<DeviceObject>();

		public static void Add(DeviceObject device)
		{
			lock (devicesInRange)
			{
				devicesInRange.Add(device);
			}
		}

		public static void Clear()
		{
			lock (devicesInRange)
			{
				devicesInRange.Clear();
			}
		}

		/// <summary>
		/// The devices in range now.
		/// </summary>
		public static List<DeviceObject> Scan()
		{
			lock (devicesInRange)
			{
				return new List<DeviceObject>(devicesInRange);
			}
		}
	}
}
