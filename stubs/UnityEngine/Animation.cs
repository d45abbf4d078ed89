// Stands in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationCurve, Keyframe): the legacy animation
// component keeps which clip plays and where. Nothing moves; a clip the scene table gives (UnityEngine.StandIn.Clips)
// plays for its length and sends its events to the object's scripts as it passes them, then stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AnimationState
	{
		internal AnimationClip m_Clip;
		// Counts the plays, so that an event that plays the clip again is not undone when this play ends.
		internal int m_Plays;

		public string name { get; internal set; }
		public float time { get; set; }
		public bool enabled { get; set; }
	}

	public class Animation : Behaviour
	{
		// The clips the object's animation holds (given by the scene table); the default one (the first) plays on
		// enable if it plays automatically.
		private List<AnimationClip> clips = new List<AnimationClip>();
		private bool playAutomatically;
		// A state for each clip name the game asks for: the clips come with the prefab, which is not here.
		[NonSerialized] private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					state.name = name;
					state.m_Clip = clips.Find(c => c.name == name);
					states[name] = state;
				}
				return state;
			}
		}

		internal void AddClip(AnimationClip clip, bool playsAutomatically)
		{
			clips.Add(clip);
			playAutomatically |= playsAutomatically;
		}

		private void OnEnable()
		{
			if (playAutomatically)
				Play();
		}

		// The clips playing advance by the frame's time; the events passed are sent, and a clip at its end stops.
		private void Update()
		{
			foreach (AnimationState state in states.Values.ToArray())
			{
				if (!state.enabled || state.m_Clip == null)
					continue;
				int plays = state.m_Plays;
				float from = state.time;
				state.time = from + Time.deltaTime;
				bool ended = state.time >= state.m_Clip.m_Length;
				state.m_Clip.SendEvents(gameObject, from, state.time, () => state.m_Plays == plays && state.enabled && !m_Destroyed);
				if (ended && state.m_Plays == plays)
				{
					state.enabled = false;
					state.time = 0f;
				}
			}
		}

		// The default clip, else the first one named, if any.
		public bool Play()
		{
			if (clips.Count > 0)
				return Play(clips[0].name);
			foreach (string name in states.Keys)
				return Play(name);
			return false;
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// Every clip shares one layer here, so both modes stop the others.
		public bool Play(string animation, PlayMode mode)
		{
			Stop();
			AnimationState state = this[animation];
			state.time = 0f;
			state.enabled = true;
			state.m_Plays++;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in states.Values)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value)
			: this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
			: this()
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// A curve through its keys, cubic between them; before the first key and after the last it holds their values.
	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time)
				return last.value;
			int i = 0;
			while (time > m_Keys[i + 1].time)
				i++;
			Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}

namespace UnityEngine.StandIn
{
	// How the start's scene table gives an object's animation (or an animator's state) a clip, as the clip files are
	// not here: its name, its length in seconds, its events (a time and the scripts' method it calls). The first clip
	// of an animation is its default clip, which plays on enable if it is added as playing automatically.
	public static class Clips
	{
		public static void Add(Animation animation, string name, float length, bool playAutomatically, params (float time, string function)[] events)
		{
			animation.AddClip(Make(name, length, events), playAutomatically);
		}

		// The clip of the animator controller's state of that name.
		public static void Add(Animator animator, string state, float length, params (float time, string function)[] events)
		{
			animator.AddClip(Make(state, length, events));
		}

		private static AnimationClip Make(string name, float length, (float time, string function)[] events)
		{
			AnimationClip clip = new AnimationClip();
			clip.m_Name = name;
			clip.m_Length = length;
			clip.m_Events = events;
			return clip;
		}
	}
}
