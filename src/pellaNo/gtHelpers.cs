// Most of the game's files call gtHelpers without importing pellaNo; this makes the name reach
// every file.
global using gtHelpers = pellaNo.gtHelpers;

using System;
using UnityEngine;
using pellaNo.Manager;

namespace pellaNo
{
	/// <summary>
	/// The framework's small helpers: the string hash that names are stored by, the clock, bit
	/// flags, colour packing and device facts.
	/// </summary>
	public static class gtHelpers
	{
		private const uint kFnvOffsetBasis = 2166136261;
		private const uint kFnvPrime = 16777619;

		/// <summary>
		/// The 32-bit FNV-1a hash of the string's UTF-8 bytes; names, ids and keys are kept by this
		/// value. A null string hashes to 0.
		/// </summary>
		public static int Hash(this string text)
		{
			if (text == null)
			{
				return 0;
			}

			uint hash = kFnvOffsetBasis;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			for (int i = 0; i < bytes.Length; ++i)
			{
				hash ^= bytes[i];
				hash *= kFnvPrime;
			}

			return unchecked((int)hash);
		}

		// The Unix time (seconds) of the app's start: the clock when first read less the app's real time then.
		private static double s_StartUpTime = double.NaN;

		/// <summary>
		/// The Unix time in whole seconds: the clock at the app's start plus the real time since
		/// (Time.realtimeSinceStartup). UTC or local, the count is the same.
		/// </summary>
		public static uint SecondsSince1970(bool utc = true)
		{
			if (double.IsNaN(s_StartUpTime))
				s_StartUpTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - Time.realtimeSinceStartup;
			return (uint)(s_StartUpTime + Time.realtimeSinceStartup);
		}

		/// <summary>
		/// Whether the screen reaches the game manager's 2x threshold (long side against its x, short
		/// side against its y; 1920 by 1080 without a manager).
		/// </summary>
		public static bool GetIs2xDevice()
		{
			Vector2 threshold = new Vector2(1920, 1080);
			gtGameManager manager = gtGameManager.instance;
			if (manager != null)
			{
				threshold = manager.threshold2x;
			}

			int longSide = Mathf.Max(Screen.width, Screen.height);
			int shortSide = Mathf.Min(Screen.width, Screen.height);
			return longSide >= Mathf.Max(threshold.x, threshold.y) && shortSide >= Mathf.Min(threshold.x, threshold.y);
		}

		/// <summary>
		/// Whether every bit of the mask is set in the value.
		/// </summary>
		public static bool GetBitState(int value, int mask)
		{
			return (value & mask) == mask;
		}

		public static void SetBitState(ref int value, int mask, bool state)
		{
			if (state)
			{
				value |= mask;
			}
			else
			{
				value &= ~mask;
			}
		}

		/// <summary>
		/// Reads "AARRGGBB" (or "RRGGBB", opaque), with or without a leading '#'.
		/// </summary>
		public static Color Colour_FromHexString(string hex)
		{
			if (string.IsNullOrEmpty(hex))
			{
				return Color.white;
			}

			hex = hex.TrimStart('#');
			uint colour = Convert.ToUInt32(hex, 16);
			if (hex.Length <= 6)
			{
				colour |= 0xFF000000;
			}

			return blColourToUnityColour(colour);
		}

		/// <summary>
		/// Four characters packed into an int, the first in the lowest byte, as they lie in a file.
		/// </summary>
		public static int FourCC(char a, char b, char c, char d)
		{
			return (byte)a | ((byte)b << 8) | ((byte)c << 16) | ((byte)d << 24);
		}

		public static int FourCC(string code)
		{
			char[] chars = new char[4];
			for (int i = 0; i < 4; ++i)
			{
				chars[i] = (code != null && i < code.Length) ? code[i] : '\0';
			}

			return FourCC(chars[0], chars[1], chars[2], chars[3]);
		}

		/// <summary>
		/// Seeds the engine's random numbers from the clock.
		/// </summary>
		public static void Random_Seed()
		{
			UnityEngine.Random.InitState(unchecked((int)DateTime.UtcNow.Ticks));
		}

		/// <summary>
		/// Draws the rect's edges as gizmo lines, in the current Gizmos.color.
		/// </summary>
		public static void DrawDebugRectangle(Rect rect)
		{
			Vector3 topLeft = new Vector3(rect.xMin, rect.yMin, 0);
			Vector3 topRight = new Vector3(rect.xMax, rect.yMin, 0);
			Vector3 bottomRight = new Vector3(rect.xMax, rect.yMax, 0);
			Vector3 bottomLeft = new Vector3(rect.xMin, rect.yMax, 0);

			Gizmos.DrawLine(topLeft, topRight);
			Gizmos.DrawLine(topRight, bottomRight);
			Gizmos.DrawLine(bottomRight, bottomLeft);
			Gizmos.DrawLine(bottomLeft, topLeft);
		}

		/// <summary>
		/// A colour packed as 0xAARRGGBB.
		/// </summary>
		public static Color blColourToUnityColour(uint colour)
		{
			return new Color(
				((colour >> 16) & 0xFF) / 255f,
				((colour >> 8) & 0xFF) / 255f,
				(colour & 0xFF) / 255f,
				((colour >> 24) & 0xFF) / 255f);
		}

		public static uint UnityColourToBlColour(Color colour)
		{
			uint a = (uint)Mathf.RoundToInt(Mathf.Clamp01(colour.a) * 255f);
			uint r = (uint)Mathf.RoundToInt(Mathf.Clamp01(colour.r) * 255f);
			uint g = (uint)Mathf.RoundToInt(Mathf.Clamp01(colour.g) * 255f);
			uint b = (uint)Mathf.RoundToInt(Mathf.Clamp01(colour.b) * 255f);
			return (a << 24) | (r << 16) | (g << 8) | b;
		}

		public static string PathCombine(string path1, string path2)
		{
			return System.IO.Path.Combine(path1, path2);
		}

		public static string GetAppName()
		{
			return gtApplication.GetAppName();
		}

		public static string GetAppVersion()
		{
			return gtApplication.GetAppVersion();
		}

		/// <summary>
		/// "android", "ios", or the engine's name of any other platform.
		/// </summary>
		public static string GetPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return "android";
				case RuntimePlatform.IPhonePlayer:
					return "ios";
				default:
					return Application.platform.ToString().ToLowerInvariant();
			}
		}

		/// <summary>
		/// Seconds as "mm:ss", for example 300 gives "05:00".
		/// </summary>
		public static string GetNormalTimeFormat(int seconds)
		{
			if (seconds < 0)
			{
				seconds = 0;
			}

			return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		}

		/// <summary>
		/// How long ago a Unix time was, in the largest whole unit: "30秒前", "5分前", "3時間前",
		/// "2日前".
		/// </summary>
		public static string GetTimeDifferent(int unixTime)
		{
			long difference = (long)SecondsSince1970() - unixTime;
			if (difference < 0)
			{
				difference = 0;
			}

			if (difference < 60)
			{
				return difference + "秒前";
			}
			if (difference < 3600)
			{
				return (difference / 60) + "分前";
			}
			if (difference < 86400)
			{
				return (difference / 3600) + "時間前";
			}

			return (difference / 86400) + "日前";
		}
	}
}
