using System;
using UnityEngine;

namespace pellaNo.DataStructures
{
	/// <summary>
	/// A sound the AudioManager plays: its AudioSource, the volume asked for (kept while the sound
	/// is muted), and callbacks for its audio events. RaiseEvent calls every callback of the event
	/// each time it is raised; a callback is not removed by being called.
	/// </summary>
	public class AudioResource
	{
		public AudioSource audioSource;
		public float volume;

		private gtEventHandler eventHandler = new gtEventHandler();

		public AudioResource(AudioSource audioSource, float volume)
		{
			this.audioSource = audioSource;
			this.volume = volume;
		}

		public void AddCallback(EAudioEvent_Type type, gtEventHandler.CallbackFunction callback, object userData = null)
		{
			eventHandler.AddCallback(type, callback, userData, false);
		}

		public void RaiseEvent(EAudioEvent_Type type)
		{
			GameObject target = audioSource ? audioSource.gameObject : null;
			eventHandler.Raise(new gtEvent(type, target, null));
		}
	}
}
