// Stands in for the HOTween v1 plug-in (Holoville.HOTween.HOTween): HOTween.To starts a tween of the target's
// named fields/properties; one hidden "HOTween" object, kept across scene loads, steps every running tween in
// its Update with Time.deltaTime, as the engine stand-in's frame loop calls it.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween : MonoBehaviour
	{
		private static readonly List<Tweener> running = new List<Tweener>();
		private static HOTween host;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			running.Add(tweener);
			if (host == null)
			{
				GameObject go = new GameObject("HOTween");
				DontDestroyOnLoad(go);
				host = go.AddComponent<HOTween>();
			}
			return tweener;
		}

		private void Update()
		{
			if (host != this)
			{
				return;
			}
			float dt = Time.deltaTime;
			// Callbacks may start new tweens; those begin stepping next frame.
			Tweener[] now = running.ToArray();
			foreach (Tweener tweener in now)
			{
				if (tweener.TargetDestroyed)
				{
					running.Remove(tweener);
					continue;
				}
				try
				{
					tweener.Step(dt);
				}
				catch (System.Exception e)
				{
					// A failing tween or callback is dropped and logged; the others keep running.
					running.Remove(tweener);
					Debug.LogException(e);
					continue;
				}
				if (tweener.IsComplete)
				{
					running.Remove(tweener);
				}
			}
		}
	}
}
