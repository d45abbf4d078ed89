// Stands in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, StateMachineBehaviour).
// No controller asset is here: the animator keeps its parameters and the state last played on its one layer, each
// state plays a blank clip of the same name for the engine's one-second length of an empty state (or the clip of
// that name the scene table gives, UnityEngine.StandIn.Clips, sending its events to the object's scripts as it
// passes them), and the state machine behaviours it holds are told when a state is entered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly int m_FullPath;
		private readonly int m_Name;
		private readonly float m_NormalizedTime;

		internal AnimatorStateInfo(string stateName, float normalizedTime)
		{
			m_FullPath = Animator.StringToHash(Animator.LayerName + "." + stateName);
			m_Name = Animator.StringToHash(stateName);
			m_NormalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }

		// The state's own name or its full path on the layer.
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_Name || hash == m_FullPath;
		}

		// The states here carry no tags.
		public bool IsTag(string tag)
		{
			return false;
		}
	}

	public struct AnimatorClipInfo
	{
		private readonly AnimationClip m_Clip;

		internal AnimatorClipInfo(AnimationClip clip)
		{
			m_Clip = clip;
		}

		public AnimationClip clip { get { return m_Clip; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		internal const string LayerName = "Base Layer";
		private const float StateLength = 1f;

		// The clips of the controller's states that the scene table gives.
		private List<AnimationClip> clips = new List<AnimationClip>();
		// All the rest is play state: a copy of the animator starts afresh.
		[NonSerialized] private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		[NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] private readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		[NonSerialized] private readonly Queue<KeyValuePair<string, float>> pending = new Queue<KeyValuePair<string, float>>();
		[NonSerialized] private bool entering;
		[NonSerialized] private string stateName;
		[NonSerialized] private AnimationClip stateClip;
		[NonSerialized] private float enteredAt;
		[NonSerialized] private float startOffset;
		// Where in its clip (seconds) the state's events were last sent up to.
		[NonSerialized] private float eventsFrom;
		[NonSerialized] private int entered;

		[field: NonSerialized]
		public float speed { get; set; } = 1f;
		public int layerCount { get { return 1; } }

		public static int StringToHash(string name)
		{
			// FNV-1a over the UTF-16 code units: the same name gives the same number in every run.
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name ?? string.Empty)
				{
					hash = (hash ^ c) * 16777619;
				}
				return (int)hash;
			}
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		// With no time given (negative infinity) the state playing keeps its place, and another starts from the beginning.
		public void Play(string stateName, int layer, float normalizedTime)
		{
			pending.Enqueue(new KeyValuePair<string, float>(stateName, normalizedTime));
			// A behaviour that plays another state while being told of one is answered after it returns.
			if (entering)
				return;
			entering = true;
			try
			{
				while (pending.Count > 0)
				{
					KeyValuePair<string, float> next = pending.Dequeue();
					Enter(next.Key, next.Value);
				}
			}
			finally
			{
				entering = false;
			}
		}

		private void Enter(string name, float normalizedTime)
		{
			bool noTime = float.IsNegativeInfinity(normalizedTime);
			if (noTime && name == stateName)
				return;
			stateName = name;
			stateClip = clips.Find(c => c.name == name);
			if (stateClip == null)
			{
				stateClip = new AnimationClip();
				stateClip.name = name;
				stateClip.m_Length = StateLength;
			}
			enteredAt = Time.time;
			startOffset = noTime ? 0f : normalizedTime;
			eventsFrom = Math.Max(0f, startOffset) * stateClip.m_Length;
			entered++;
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
				behaviour.OnStateEnter(this, info, 0);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (stateName == null)
				return new AnimatorStateInfo();
			float played = (Time.time - enteredAt) * speed / stateClip.m_Length;
			return new AnimatorStateInfo(stateName, startOffset + played);
		}

		internal void AddClip(AnimationClip clip)
		{
			clips.Add(clip);
		}

		// The state's clip plays on (once): the events it has passed this frame are sent.
		private void Update()
		{
			if (stateClip == null || float.IsPositiveInfinity(eventsFrom))
				return;
			int state = entered;
			float now = Math.Max(0f, startOffset) * stateClip.m_Length + (Time.time - enteredAt) * speed;
			if (!stateClip.SendEvents(gameObject, eventsFrom, now, () => entered == state && !m_Destroyed))
				return;
			eventsFrom = now >= stateClip.m_Length ? float.PositiveInfinity : now;
		}

		// Empty until a state has been played.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (stateClip == null)
				return new AnimatorClipInfo[0];
			return new AnimatorClipInfo[] { new AnimatorClipInfo(stateClip) };
		}

		public void SetInteger(string name, int value)
		{
			integers[name] = value;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		// The controller's behaviour of that kind; the controller is not here, so one is made the first time it is asked for.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour behaviour in behaviours)
			{
				if (behaviour is T)
					return (T)behaviour;
			}
			T made = ScriptableObject.CreateInstance<T>();
			behaviours.Add(made);
			return made;
		}
	}
}
