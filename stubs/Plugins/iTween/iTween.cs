// Stands in for the iTween plug-in (global iTween): the static Hashtable calls the game makes. Each call adds an
// iTween component to the target object; its Update, called by the engine stand-in's frame loop, moves, scales,
// rotates, shakes or counts a value over the frames with the ease and loop asked for, and sends the named
// "onupdate"/"oncomplete" messages (to "onupdatetarget"/"oncompletetarget", else to the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInBack,
		easeInCubic,
		easeInQuint,
		easeOutBack,
		easeOutCirc,
		easeOutExpo,
		linear
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	/// <summary>The arguments of every tween that is waiting or running.</summary>
	public static List<Hashtable> tweens = new List<Hashtable>();

	private Hashtable args;
	private string type;
	private string method;
	private string tweenName;
	private float time;
	private float delay;
	private EaseType easeType;
	private LoopType loopType;
	private bool isLocal;

	private bool running;
	private bool stopped;
	private bool reverse;
	private float elapsed;

	private Vector3 startVector;
	private Vector3 endVector;
	private Quaternion startRotation;
	private float startValue;
	private float endValue;
	private float currentValue;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "to");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale", "to");
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale", "from");
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value", "to");
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotate", "add");
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake", "position");
	}

	/// <summary>Stops every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Dispose();
		}
	}

	/// <summary>Stops the tweens on the object that were given this "name".</summary>
	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.tweenName == name)
			{
				tween.Dispose();
			}
		}
	}

	private static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.type = type;
		tween.method = method;
		tween.tweenName = args.Contains("name") ? (string)args["name"] : null;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.easeType = args.Contains("easetype") ? ToEnum<EaseType>(args["easetype"]) : EaseType.easeOutExpo;
		tween.loopType = args.Contains("looptype") ? ToEnum<LoopType>(args["looptype"]) : LoopType.none;
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tweens.Add(args);
	}

	private static T ToEnum<T>(object value) where T : struct
	{
		if (value is T)
		{
			return (T)value;
		}
		return (T)Enum.Parse(typeof(T), value.ToString(), true);
	}

	private void Update()
	{
		if (args == null || stopped)
		{
			return;
		}
		// Frame time drives every tween: "ignoretimescale" changes nothing, as the game never changes the time scale.
		float dt = Time.deltaTime;
		if (!running)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return;
			}
			Begin();
			running = true;
			dt = 0f;
		}
		elapsed += dt;
		if (time > 0f && elapsed < time)
		{
			float p = elapsed / time;
			Apply(reverse ? 1f - p : p, false);
			SendUpdate();
			return;
		}

		// The end of one run: the exact end (or, running back, the start) values, then loop or finish.
		Apply(reverse ? 0f : 1f, true);
		SendUpdate();
		switch (loopType)
		{
			case LoopType.loop:
				elapsed = 0f;
				if (type == "rotate")
				{
					startRotation = transform.localRotation;
				}
				break;
			case LoopType.pingPong:
				elapsed = 0f;
				reverse = !reverse;
				break;
			default:
				Dispose();
				break;
		}
		Send("oncomplete", "oncompletetarget", null, false);
	}

	/// <summary>Reads the start and end values when the tween starts, after its delay.</summary>
	private void Begin()
	{
		// A new move, scale, rotate or shake replaces one of the same kind already running on the object.
		if (type != "value")
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.running && !other.stopped && other.type == type)
				{
					other.Dispose();
				}
			}
		}

		switch (type)
		{
			case "move":
				startVector = isLocal ? transform.localPosition : transform.position;
				endVector = TargetVector("position", startVector);
				break;
			case "scale":
				if (method == "from")
				{
					endVector = transform.localScale;
					startVector = TargetVector("scale", endVector);
					transform.localScale = startVector;
				}
				else
				{
					startVector = transform.localScale;
					endVector = TargetVector("scale", startVector);
				}
				break;
			case "rotate":
				startRotation = transform.localRotation;
				endVector = TargetVector("amount", Vector3.zero);
				break;
			case "shake":
				startVector = isLocal ? transform.localPosition : transform.position;
				endVector = TargetVector("amount", Vector3.zero);
				break;
			case "value":
				startValue = Convert.ToSingle(args["from"]);
				endValue = Convert.ToSingle(args["to"]);
				break;
		}
	}

	/// <summary>The vector under the key, with any of "x", "y", "z" given alone replacing that part.</summary>
	private Vector3 TargetVector(string key, Vector3 current)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
		if (args.Contains("x"))
		{
			v.x = Convert.ToSingle(args["x"]);
		}
		if (args.Contains("y"))
		{
			v.y = Convert.ToSingle(args["y"]);
		}
		if (args.Contains("z"))
		{
			v.z = Convert.ToSingle(args["z"]);
		}
		return v;
	}

	private void Apply(float p, bool end)
	{
		float e = end ? p : Ease(easeType, p);
		switch (type)
		{
			case "move":
				{
					Vector3 v = startVector + (endVector - startVector) * e;
					if (isLocal)
					{
						transform.localPosition = v;
					}
					else
					{
						transform.position = v;
					}
					break;
				}
			case "scale":
				transform.localScale = startVector + (endVector - startVector) * e;
				break;
			case "rotate":
				{
					Vector3 angles = endVector * e;
					transform.localRotation = startRotation * Quaternion.Euler(angles.x, angles.y, angles.z);
					break;
				}
			case "shake":
				{
					// Random offsets within the amount, shrinking as the shake runs out; at the end it rests where it began.
					Vector3 v = startVector;
					if (!end)
					{
						float left = 1f - p;
						v += new Vector3(
							UnityEngine.Random.Range(-endVector.x, endVector.x) * left,
							UnityEngine.Random.Range(-endVector.y, endVector.y) * left,
							UnityEngine.Random.Range(-endVector.z, endVector.z) * left);
					}
					if (isLocal)
					{
						transform.localPosition = v;
					}
					else
					{
						transform.position = v;
					}
					break;
				}
			case "value":
				currentValue = startValue + (endValue - startValue) * e;
				break;
		}
	}

	private void SendUpdate()
	{
		if (type == "value")
		{
			Send("onupdate", "onupdatetarget", currentValue, true);
		}
		else
		{
			Send("onupdate", "onupdatetarget", null, false);
		}
	}

	/// <summary>
	/// Calls the method named under key on every script of the target object (the object under targetKey, else
	/// the tweened one), as a message that needs no receiver; a one-parameter method gets the value.
	/// </summary>
	private void Send(string key, string targetKey, object value, bool hasValue)
	{
		string name = args.Contains(key) ? args[key] as string : null;
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		GameObject target = args.Contains(targetKey) ? args[targetKey] as GameObject : gameObject;
		if (target == null)
		{
			return;
		}
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
		{
			if (script is iTween)
			{
				continue;
			}
			for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = FindMessage(t, name);
				if (m == null)
				{
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				try
				{
					m.Invoke(script, ps.Length == 0 ? null : new object[] { hasValue ? value : null });
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				break;
			}
		}
	}

	private static MethodInfo FindMessage(Type t, string name)
	{
		foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (m.Name == name && m.GetParameters().Length <= 1)
			{
				return m;
			}
		}
		return null;
	}

	private void Dispose()
	{
		stopped = true;
		tweens.Remove(args);
		Destroy(this);
	}

	private void OnDestroy()
	{
		stopped = true;
		tweens.Remove(args);
	}

	private static float Ease(EaseType ease, float t)
	{
		const float back = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInBack:
				return t * t * ((back + 1f) * t - back);
			case EaseType.easeOutBack:
				{
					float u = t - 1f;
					return u * u * ((back + 1f) * u + back) + 1f;
				}
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeInQuint:
				return t * t * t * t * t;
			case EaseType.easeOutCirc:
				{
					float u = t - 1f;
					return (float)Math.Sqrt(1f - u * u);
				}
			case EaseType.easeOutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			default:
				return t;
		}
	}
}
