// Stands in for the Unity engine (UnityEngine.SceneManagement.SceneUtility): the path of a scene in the build, made
// from its name in the start's scene table.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public static class SceneUtility
	{
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			return "Assets/" + Player.SceneNames[buildIndex] + ".unity";
		}
	}
}
