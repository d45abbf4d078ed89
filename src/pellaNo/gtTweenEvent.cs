using UnityEngine;

namespace pellaNo
{
	/// <summary>
	/// Raised by a tween (ETweenEvent_Type): its target is the tweened object, its user data what
	/// was given with the tween's callback.
	/// </summary>
	public class gtTweenEvent : gtEvent
	{
		public gtTweenEvent(ETweenEvent_Type type, GameObject target, object userData)
			: base(type, target, userData)
		{
		}
	}
}
