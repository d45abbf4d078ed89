using System;

namespace pellaNo.DataStructures
{
	/// <summary>
	/// A category of sound (such as a location): the music and the ambient sound played for it, as
	/// sound ids (0 for none).
	/// </summary>
	[Serializable]
	public class SoundCategory
	{
		public int id;
		public int musicId;
		public int ambientId;
	}
}
