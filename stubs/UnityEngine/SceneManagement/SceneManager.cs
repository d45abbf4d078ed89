// Stands in for the Unity engine (UnityEngine.SceneManagement.SceneManager): the scenes in the build are the scenes
// of the start's scene table (UnityEngine.StandIn.Player.RegisterScene), in the order registered; LoadScene is
// Application.LoadLevel under its newer name.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Player.SceneNames.Count; } }

		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
