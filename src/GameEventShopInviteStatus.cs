/*
 * Integer codes marking the shop invite as closed or opened.
 */
using UnityEngine;

public class GameEventShopInviteStatus
{
	public const int Closed = 0;
	public const int Opened = 10;

}
