using System;
using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// A clip of the KwAudioManager's list: the name it is played by, the clip, how long it plays
	/// (seconds) and the layer it plays on.
	/// </summary>
	[Serializable]
	public class AudioContent
	{
		public string name;
		public AudioClip clip;
		public float duration;
		public AudioClipType type;
	}
}
