/*
 * String constants naming camera-roll authorization states. Undefined is what
 * CameraRollAccessObject.GetAccessStatus returns when the XCODE symbol is not defined.
 */
using UnityEngine;

public class CameraRollAuthorizationStatus
{
	public static string ALAuthorizationStatusNotDetermined = "ALAuthorizationStatusNotDetermined";
	public static string ALAuthorizationStatusRestricted = "ALAuthorizationStatusRestricted";
	public static string ALAuthorizationStatusDenied = "ALAuthorizationStatusDenied";
	public static string ALAuthorizationStatusAuthorized = "ALAuthorizationStatusAuthorized";
	public static string Undefined = "Undefined";
}
