/*
 * Friend sources for the social code. Count trails the real members, so it equals their number, 2.
 */
using System;
using UnityEngine;
using pellaNo.Objects;

namespace pellaNo
{
	namespace Social
	{		
		public enum EFriendType
		{
			GC,
			Facebook,
			Count
		}
	}
}
