using System;

namespace pellaNo.Manager
{
	/// <summary>
	/// The music (BGMName) and the ambient sound (ENVName, may be empty) of a location's scene,
	/// by the names of the KwAudioManager's clips.
	/// </summary>
	[Serializable]
	public class LocationBGM
	{
		public string locationSceneName;
		public string BGMName;
		public string ENVName;
	}
}
