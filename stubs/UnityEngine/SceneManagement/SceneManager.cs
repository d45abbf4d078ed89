// Stands in for the Unity engine (UnityEngine.SceneManagement.SceneManager): the scenes in the build are the scenes
// of the start's scene table (UnityEngine.StandIn.Player.RegisterScene), in the order registered.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Player.SceneNames.Count; } }
	}
}
