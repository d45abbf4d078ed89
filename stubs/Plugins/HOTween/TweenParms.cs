// Stands in for the HOTween v1 plug-in (Holoville.HOTween.TweenParms): the chained settings of one tween.
// Only the single-callback OnComplete/OnUpdate are declared: the game passes parameterless lambdas and
// `delegate { ... }`, which a second overload would make ambiguous.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.Linear;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallback onUpdate;

		/// <summary>Tweens the target's field or property of this name to endValue.</summary>
		public TweenParms Prop(string propName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback function)
		{
			onUpdate = function;
			return this;
		}
	}
}
