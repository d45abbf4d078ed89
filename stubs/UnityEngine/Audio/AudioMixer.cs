// Stands in for the Unity engine (UnityEngine.Audio.AudioMixer, AudioMixerSnapshot): no sound is mixed here;
// the mixer keeps the snapshot weights it was last moved to.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
	}

	public class AudioMixer : Object
	{
		internal AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[0];
		internal float[] weights = new float[0];

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			this.snapshots = (AudioMixerSnapshot[])snapshots.Clone();
			this.weights = (float[])weights.Clone();
		}
	}
}
