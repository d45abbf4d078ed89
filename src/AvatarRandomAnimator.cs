/*
 * Component that keeps the animation-type numbers passed to InitializeAnimationType.
 */
using UnityEngine;

public class AvatarRandomAnimator : MonoBehaviour
{
	bool idle;
	public int[] animtype;

	public void InitializeAnimationType(int[] types)
	{
		animtype = types;
	}
}
