/*
 * Time, buffer-length and size constants. The time values are built up from seconds per minute, so
 * each one is an exact product.
 */
using UnityEngine;

public static class gtConst
{
	public const int kSecondsInMinute = 60;
	public const int kSecondsInHalfHour = gtConst.kSecondsInMinute * 30;
	public const int kSecondsInHour = gtConst.kSecondsInMinute * 60;
	public const int kSecondsInDay = gtConst.kSecondsInHour * 24;
	public const int kSecondsInWeek	= gtConst.kSecondsInDay * 7;
	/// <summary>
	/// A 365-day year of 31,536,000 seconds, with no leap day.
	/// </summary>
	public const int kSecondsInYear	= gtConst.kSecondsInDay * 365;
	
	public const int kMillisecondsInSecond = 1000;
	
	/// <summary>
	/// kStrBufferLen_File and kStrBufferLen_VeryLarge share the value 516.
	/// </summary>
	public const int kStrBufferLen_File = 516;
	public const int kStrBufferLen_Small = 32;
	public const int kStrBufferLen_Md5 = 33;
	public const int kStrBufferLen_FileName = 64;
	public const int kStrBufferLen_Medium = 128;
	public const int kStrBufferLen_Large = 256;
	public const int kStrBufferLen_VeryLarge = 516;
	public const int kStrBufferLen_KindaHuge = 1024;
	public const int kStrBufferLen_Huge = 2048;
	public const int kStrBufferLen_Massive = 16384;
	public const int kStrBufferLen_UUID	= 40;
	
	public const int kBytesPerKilobyte = 1000;
	/// <summary>
	/// Decimal units: a kilobyte is 1000 bytes and a megabyte is 1,000,000, not powers of 1024.
	/// </summary>
	public const int kBytesPerMegabyte = gtConst.kBytesPerKilobyte * kBytesPerKilobyte;
	
	public const int kFarFuture = 1913921288;
	
	public const int kSecondsBetween1970AndReferenceDate = 978307200;
};
