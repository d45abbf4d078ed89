/*
 * Event record carrying an enum type, optional user data and a target GameObject, which the
 * two-argument constructor leaves null.
 */
using UnityEngine;

namespace pellaNo
{
	public class gtEvent
	{
		//! Returns the dispatch target
		public GameObject Target;
		//! Returns The event type
		public System.Enum Type;

		public object UserData;

		public gtEvent(System.Enum type, object userData)
		{
			this.Type		= type;
			this.UserData	= userData;
			this.Target		= null;
		}

		public gtEvent( System.Enum type, GameObject target, object userData )
		{
			this.Type		= type;
			this.UserData	= userData;
			this.Target		= target;
		}
	}
}
