/*
 * Static integer indices; Pose has no initializer, so it is 0.
 */
using UnityEngine;

class PhotoBoothDataIndex 
{
	public static int Partner = 1;
	public static int BG = 2;
	public static int Pose;
}
