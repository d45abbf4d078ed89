// Stands in for the HOTween v1 plug-in (Holoville.HOTween.Tweener): one running tween of named fields or
// properties of a target, stepped by HOTween's Update over the frames of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		private class PropTween
		{
			public FieldInfo field;
			public PropertyInfo property;
			public Type type;
			public object from;
			public object to;
		}

		private readonly object target;
		private readonly float duration;
		private readonly TweenParms parms;
		private List<PropTween> props;
		private float elapsed;

		internal bool IsComplete { get; private set; }

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		/// <summary>True when the target is an engine object that has been destroyed.</summary>
		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object obj = target as UnityEngine.Object;
				return target == null || (obj is UnityEngine.Object && obj == null);
			}
		}

		/// <summary>Advances the tween by dt seconds; on the last step sets the end values and calls OnComplete.</summary>
		internal void Step(float dt)
		{
			if (IsComplete)
			{
				return;
			}
			if (props == null)
			{
				// The start values are read when the tween first runs.
				props = ReadProps();
			}
			elapsed += dt;
			bool last = duration <= 0f || elapsed >= duration;
			float t = last ? 1f : Ease(parms.easeType, elapsed / duration);
			foreach (PropTween p in props)
			{
				Write(p, last ? p.to : Lerp(p.type, p.from, p.to, t));
			}
			if (last)
			{
				IsComplete = true;
			}
			if (parms.onUpdate != null)
			{
				parms.onUpdate();
			}
			if (last && parms.onComplete != null)
			{
				parms.onComplete();
			}
		}

		private List<PropTween> ReadProps()
		{
			List<PropTween> list = new List<PropTween>();
			Type targetType = target.GetType();
			foreach (KeyValuePair<string, object> prop in parms.props)
			{
				PropTween p = new PropTween();
				p.property = targetType.GetProperty(prop.Key, BindingFlags.Public | BindingFlags.Instance);
				if (p.property != null && p.property.CanRead && p.property.CanWrite)
				{
					p.type = p.property.PropertyType;
					p.from = p.property.GetValue(target, null);
				}
				else
				{
					p.property = null;
					p.field = targetType.GetField(prop.Key, BindingFlags.Public | BindingFlags.Instance);
					if (p.field == null)
					{
						Debug.LogWarning("HOTween: " + targetType.Name + " has no public field or property \"" + prop.Key + "\"");
						continue;
					}
					p.type = p.field.FieldType;
					p.from = p.field.GetValue(target);
				}
				p.to = Convert(p.type, prop.Value);
				if (p.to == null)
				{
					Debug.LogWarning("HOTween: cannot tween \"" + prop.Key + "\" of type " + p.type.Name);
					continue;
				}
				list.Add(p);
			}
			return list;
		}

		private static object Convert(Type type, object value)
		{
			if (value == null)
			{
				return null;
			}
			if (type == typeof(float) || type == typeof(double) || type == typeof(int) || type == typeof(long))
			{
				return System.Convert.ChangeType(value, type);
			}
			if (type == typeof(Vector3) && value is Vector2)
			{
				return (Vector3)(Vector2)value;
			}
			if (type == typeof(Vector2) && value is Vector3)
			{
				return (Vector2)(Vector3)value;
			}
			if ((type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color)) && type.IsInstanceOfType(value))
			{
				return value;
			}
			// Any other type, Quaternion, Vector4, Rect and string among them, gives null, so
			// ReadProps warns and drops that property; HOTween itself has plug-ins that tween
			// those types.
			return null;
		}

		private static object Lerp(Type type, object from, object to, float t)
		{
			if (type == typeof(float))
			{
				float a = (float)from;
				return a + ((float)to - a) * t;
			}
			if (type == typeof(double))
			{
				double a = (double)from;
				return a + ((double)to - a) * t;
			}
			if (type == typeof(int))
			{
				int a = (int)from;
				return (int)Math.Round(a + ((int)to - a) * (double)t);
			}
			if (type == typeof(long))
			{
				long a = (long)from;
				return (long)Math.Round(a + ((long)to - a) * (double)t);
			}
			if (type == typeof(Vector3))
			{
				Vector3 a = (Vector3)from;
				return a + ((Vector3)to - a) * t;
			}
			if (type == typeof(Vector2))
			{
				Vector2 a = (Vector2)from;
				return a + ((Vector2)to - a) * t;
			}
			Color c = (Color)from;
			return c + ((Color)to - c) * t;
		}

		private void Write(PropTween p, object value)
		{
			if (p.property != null)
			{
				p.property.SetValue(target, value, null);
			}
			else
			{
				p.field.SetValue(target, value);
			}
		}

		/// <summary>Eased progress for t in 0..1 (Back overshoots past the ends).</summary>
		private static float Ease(EaseType ease, float t)
		{
			const float back = 1.70158f;
			switch (ease)
			{
				case EaseType.EaseInSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case EaseType.EaseOutSine:
					return (float)Math.Sin(t * Math.PI / 2.0);
				case EaseType.EaseOutQuint:
					{
						float u = t - 1f;
						return u * u * u * u * u + 1f;
					}
				case EaseType.EaseInStrong:
					return t * t * t * t * t;
				case EaseType.EaseInBack:
					return t * t * ((back + 1f) * t - back);
				case EaseType.EaseOutBack:
					{
						float u = t - 1f;
						return u * u * ((back + 1f) * u + back) + 1f;
					}
				// Every ease type not named above, EaseOutQuart and the Elastic and Bounce
				// families among them, runs linear in this stub, whereas HOTween applies each
				// one's own curve.
				default:
					return t;
			}
		}
	}
}
