/*
 * Integer state codes for an event's opening, from closed to normal.
 */
using UnityEngine;


public class GameEventImproveOpened
{
	public const int Closed = 0;
	public const int	WaitRcvFirstCall= 1;
	public const int	NormalState = 10;

}
