using System.Collections.Generic;
using UnityEngine;

namespace pellaNo
{
	/// <summary>
	/// One running tween of one target. Each Tween* call adds a value to change, from the value it
	/// has at that call to the one given, over the tween's time and along its progress style.
	/// When the time is up the values are set to their ends and the callback is called with a
	/// gtTweenEvent of type Complete, whose target is the tweened object. A tween whose target has
	/// been destroyed ends without its callback.
	/// </summary>
	public class gtTweenObject
	{
		public delegate void TweenCallbackFunction(gtTweenEvent pEvent);

		private delegate void ApplyFunction(float progress);

		private IGtTweenable target;
		private float durationMs;
		private gtTweener.EProgressStyle progressStyle;
		private bool useGameTime;
		private float startTime;
		private bool targetLost = false;

		private List<ApplyFunction> changes = new List<ApplyFunction>();
		private TweenCallbackFunction callback;
		private object callbackUserData;

		public gtTweenObject(IGtTweenable target, float durationMs, gtTweener.EProgressStyle progressStyle, bool useGameTime)
		{
			this.target = target;
			this.durationMs = durationMs;
			this.progressStyle = progressStyle;
			this.useGameTime = useGameTime;
			this.startTime = Now();
		}

		/// <summary>
		/// Fades from the target's alpha now to the given one.
		/// </summary>
		public gtTweenObject TweenAlpha(float alpha)
		{
			return TweenAlpha(alpha, target.Alpha);
		}

		public gtTweenObject TweenAlpha(float alpha, float startAlpha)
		{
			changes.Add(delegate(float progress)
			{
				float value = Mathf.Lerp(startAlpha, alpha, progress);
				target.Alpha = value;
				target.OnChildAlphaTween(value, progress);
			});
			return this;
		}

		/// <summary>
		/// With wholePixels set, each step's size is rounded to whole units.
		/// </summary>
		public gtTweenObject TweenDimensions(Vector2 dimensions, bool wholePixels = false)
		{
			Vector2 start = target.Dimensions;
			changes.Add(delegate(float progress)
			{
				Vector2 value = Vector2.Lerp(start, dimensions, progress);
				if (wholePixels)
				{
					value = new Vector2(Mathf.Round(value.x), Mathf.Round(value.y));
				}
				target.Dimensions = value;
			});
			return this;
		}

		/// <summary>
		/// Moves the target to the x given, in its local position or, with local unset, in the world.
		/// </summary>
		public gtTweenObject TweenX(float x, bool local = true)
		{
			float start = GetPosition(local).x;
			changes.Add(delegate(float progress)
			{
				Vector3 position = GetPosition(local);
				position.x = Mathf.Lerp(start, x, progress);
				SetPosition(position, local);
			});
			return this;
		}

		public gtTweenObject TweenY(float y, bool local = true)
		{
			float start = GetPosition(local).y;
			changes.Add(delegate(float progress)
			{
				Vector3 position = GetPosition(local);
				position.y = Mathf.Lerp(start, y, progress);
				SetPosition(position, local);
			});
			return this;
		}

		/// <summary>
		/// Moves the target to or from its slot on a curve, as the option buttons of a list are laid
		/// out. The curve starts at the offset and bends to the right (isLeft) or to the left, on a
		/// circle of the given radius; slot index lies index times the area's height along it, moved
		/// by the area's position. Shown, the target comes out of the offset into its slot and fades
		/// in; hidden, it goes from where it is back into the offset and fades out.
		/// </summary>
		public gtTweenObject TweenCurved(int index, float offsetX, float offsetY, Rect area, float radius, bool hide, bool isLeft)
		{
			float angle = radius != 0f ? (index * area.height) / radius : 0f;
			float side = isLeft ? 1f : -1f;
			Vector3 origin = new Vector3(offsetX, offsetY, target.LocalPosition.z);
			Vector3 slot = new Vector3(
				offsetX + area.x + side * radius * (1f - Mathf.Cos(angle)),
				offsetY + area.y - radius * Mathf.Sin(angle),
				origin.z);

			Vector3 from = hide ? target.LocalPosition : origin;
			Vector3 to = hide ? origin : slot;
			float startAlpha = hide ? target.Alpha : 0f;
			float endAlpha = hide ? 0f : 1f;

			changes.Add(delegate(float progress)
			{
				target.LocalPosition = Vector3.Lerp(from, to, progress);
				target.Alpha = Mathf.Lerp(startAlpha, endAlpha, progress);
			});
			return this;
		}

		public gtTweenObject WithCallback(TweenCallbackFunction callback, object userData = null)
		{
			this.callback = callback;
			this.callbackUserData = userData;
			return this;
		}

		/// <summary>
		/// Moves the tween on to now; true once its time is up or its target is gone.
		/// </summary>
		internal bool Step()
		{
			if (IsTargetLost())
			{
				targetLost = true;
				return true;
			}

			float linear = durationMs > 0f ? (Now() - startTime) * 1000f / durationMs : 1f;
			bool done = linear >= 1f;
			float progress = gtTweener.ApplyStyle(progressStyle, Mathf.Clamp01(linear));

			for (int i = 0; i < changes.Count; ++i)
			{
				changes[i](done ? 1f : progress);
			}

			return done;
		}

		internal void Finish()
		{
			if (targetLost || callback == null)
			{
				return;
			}

			callback(new gtTweenEvent(ETweenEvent_Type.Complete, target.gameObject, callbackUserData));
		}

		private bool IsTargetLost()
		{
			UnityEngine.Object targetObject = target as UnityEngine.Object;
			return target == null || (!object.ReferenceEquals(targetObject, null) && targetObject == null);
		}

		private float Now()
		{
			return useGameTime ? Time.time : Time.realtimeSinceStartup;
		}

		private Vector3 GetPosition(bool local)
		{
			return local ? target.LocalPosition : target.gameObject.transform.position;
		}

		private void SetPosition(Vector3 position, bool local)
		{
			if (local)
			{
				target.LocalPosition = position;
			}
			else
			{
				target.gameObject.transform.position = position;
			}
		}
	}
}
