/*
 * String keys for the photo booth categories, shared by data, manager and buttons.
 */
using UnityEngine;

public class PhotoBoothCategory 
{
	public const string Background = "background";
	public const string Pose = "pose";
	public const string Character = "character";
	public const string Friend = "friend";
}
