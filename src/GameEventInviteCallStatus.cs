/*
 * Integer status codes: closed, or waiting for an invite call.
 */
using UnityEngine;

public class GameEventInviteCallStatus
{
	public const int Closed = 0;
	public const int WaitInviteCall = 10;
}
