using UnityEngine;

/// <summary>
/// What the game knows of the device it runs on: the resolution it runs at there, which is the
/// device's own screen size.
/// </summary>
public class DeviceType
{
	public static Resolution GetDeviceResolution()
	{
		Resolution resolution = new Resolution();
		resolution.width = Screen.width;
		resolution.height = Screen.height;
		return resolution;
	}
}
