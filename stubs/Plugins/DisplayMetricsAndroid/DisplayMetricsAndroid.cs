// Stands in for DisplayMetricsAndroid (global; reads the Android display size): the device is the engine
// stand-in's screen, so it gives Screen.width and Screen.height.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static int WidthPixels
	{
		get { return Screen.width; }
	}

	public static int HeightPixels
	{
		get { return Screen.height; }
	}
}
