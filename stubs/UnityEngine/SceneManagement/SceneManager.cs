// Stands in for the Unity engine (UnityEngine.SceneManagement.SceneManager): the code only imports the
// namespace; LoadScene is Application.LoadLevel under its newer name.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
