// Stands in for the Unity engine (UnityEngine.AudioSource): no sound is played here. A source plays its clip for the
// clip's length in game time (a blank clip is over after the frame it starts in), or until stopped when it loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[System.NonSerialized] private bool playing;
		[System.NonSerialized] private float startedAt;
		[System.NonSerialized] private float pausedAfter = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null)
					return false;
				if (loop)
					return true;
				float length = pitch != 0f ? clip.length / System.Math.Abs(pitch) : float.PositiveInfinity;
				return Time.time - startedAt <= length;
			}
		}

		public void Play()
		{
			pausedAfter = -1f;
			playing = true;
			startedAt = Time.time;
		}

		public void Stop()
		{
			pausedAfter = -1f;
			playing = false;
		}

		// Paused is not playing; a later Play starts the clip again, UnPause goes on where it stopped.
		public void Pause()
		{
			if (playing)
				pausedAfter = Time.time - startedAt;
			playing = false;
		}

		public void UnPause()
		{
			if (playing || pausedAfter < 0f)
				return;
			playing = true;
			startedAt = Time.time - pausedAfter;
			pausedAfter = -1f;
		}
	}
}
