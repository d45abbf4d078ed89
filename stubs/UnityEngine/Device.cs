// Stands in for the Unity engine (UnityEngine.Screen, SystemInfo, QualitySettings, Caching): the device keeps state and shows nothing.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		// A landscape phone screen until the game sets its own resolution.
		private static int m_Width = 1136;
		private static int m_Height = 640;

		public static int width { get { return m_Width; } }
		public static int height { get { return m_Height; } }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			m_Width = width;
			m_Height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		// This machine's model where it tells one.
		public static string deviceModel
		{
			get
			{
				try
				{
					string path = "/sys/class/dmi/id/product_name";
					if (File.Exists(path))
					{
						string model = File.ReadAllText(path).Trim();
						if (model.Length > 0)
							return model;
					}
				}
				catch (Exception)
				{
				}
				return "Unknown";
			}
		}

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Caching
	{
		// The download cache is a plain folder here, ready from the start.
		public static bool ready { get { return true; } }
	}
}
