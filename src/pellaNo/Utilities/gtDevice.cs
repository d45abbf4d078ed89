using System;
using System.Globalization;

namespace pellaNo.Utilities
{
	/// <summary>
	/// Facts about this device: the id the game sends with every request, made once and kept in
	/// PermData, and the language of the system.
	/// </summary>
	public static class gtDevice
	{
		private const string kDeviceIdKey = "device_guid";

		private static string deviceGUID;

		public static string DeviceGUID
		{
			get
			{
				if (deviceGUID == null)
				{
					CreateDeviceID();
				}

				return deviceGUID;
			}
		}

		/// <summary>
		/// Reads the device id kept from an earlier start, or makes a new one and keeps it.
		/// </summary>
		public static void CreateDeviceID()
		{
			deviceGUID = PermData.GetString(kDeviceIdKey);
			if (string.IsNullOrEmpty(deviceGUID))
			{
				deviceGUID = Guid.NewGuid().ToString();
				PermData.SetString(kDeviceIdKey, deviceGUID);
			}
		}

		/// <summary>
		/// The two-letter ISO code of the system's language, for example "ja".
		/// </summary>
		public static string GetLanguageCode()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		}
	}
}
