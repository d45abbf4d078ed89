using System;
using System.IO;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// A location of the game: the Unity scene it is in, the name it is shown by, and what it takes
	/// to go there (a player level, a variable that must be 1, not being locked, and the costs of
	/// the entrance).
	/// </summary>
	[Serializable]
	public class LocationData
	{
		/// <summary>
		/// The scene's path in the build (or its bare name).
		/// </summary>
		public string scenePath;

		public string LocationName;

		public int levelReq;

		public string varLock;

		public bool locked;

		public Cost[] locationEntranceCosts = new Cost[0];

		/// <summary>
		/// The scene's name as Unity loads it: the path's file name without ".unity".
		/// </summary>
		public string GetUnitySceneName()
		{
			return string.IsNullOrEmpty(scenePath) ? string.Empty : Path.GetFileNameWithoutExtension(scenePath);
		}
	}
}
