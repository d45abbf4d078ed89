using System;

namespace pellaNo.DataStructures
{
	/// <summary>
	/// A sound file the AudioManager knows: its id (the hash of the file name) and the name it is
	/// loaded from the resources by.
	/// </summary>
	[Serializable]
	public class SoundFile
	{
		public int soundId;
		public string name;
	}
}
