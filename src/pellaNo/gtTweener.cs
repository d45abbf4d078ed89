using System.Collections.Generic;
using UnityEngine;

namespace pellaNo
{
	/// <summary>
	/// Runs the tweens of the game. AddTween starts a tween of a target over a time in
	/// milliseconds; its gtTweenObject then says what to change (TweenAlpha, TweenDimensions, …)
	/// and what to call at the end (WithCallback). Update, called every frame by the game manager,
	/// moves every tween on and ends those whose time is up.
	/// </summary>
	public static class gtTweener
	{
		public enum EProgressStyle
		{
			Linear,
			EaseIn,
			EaseInOut,
		}

		private static List<gtTweenObject> tweens = new List<gtTweenObject>();

		public static void Create()
		{
			tweens.Clear();
		}

		/// <summary>
		/// useGameTime counts the tween's time in game time (Time.time, which moves on with the
		/// frames); otherwise in real time since start-up.
		/// </summary>
		public static gtTweenObject AddTween(IGtTweenable target, float durationMs, EProgressStyle progressStyle, bool useGameTime = true)
		{
			gtTweenObject tween = new gtTweenObject(target, durationMs, progressStyle, useGameTime);
			tweens.Add(tween);
			return tween;
		}

		public static void Update()
		{
			// A callback may start new tweens, so the tweens of this moment are moved on from a copy.
			gtTweenObject[] current = tweens.ToArray();
			for (int i = 0; i < current.Length; ++i)
			{
				if (current[i].Step())
				{
					tweens.Remove(current[i]);
					current[i].Finish();
				}
			}
		}

		/// <summary>
		/// Maps the linear progress 0..1 to the style's curve.
		/// </summary>
		internal static float ApplyStyle(EProgressStyle progressStyle, float t)
		{
			switch (progressStyle)
			{
				case EProgressStyle.EaseIn:
					return t * t;
				case EProgressStyle.EaseInOut:
					return t * t * (3f - 2f * t);
				default:
					return t;
			}
		}
	}
}
