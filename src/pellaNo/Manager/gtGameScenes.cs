using System.Collections.Generic;
using UnityEngine.SceneManagement;
using pellaNo.GameSystems;
using pellaNo.Objects;

namespace pellaNo.Manager
{
	/// <summary>
	/// The locations of the game, one for each scene in the build, kept in the "GameScenes" asset.
	/// The first scene of the build is the load scene. When there is no asset (or it lists no
	/// scene) the list is made from the scenes in the build, each location named after its scene.
	/// </summary>
	public class gtGameScenes : gtScriptableObject<gtGameScenes>
	{
		private const string gameScenesAssetName = "GameScenes";

		public LocationData[] scenes = new LocationData[0];

		/// <summary>
		/// The scene a new game starts in; when empty, the first scene after the load scene.
		/// </summary>
		public string defaultScene;

		public static LocationData[] GetScenesInBuild()
		{
			return Instance.scenes;
		}

		/// <summary>
		/// Null when no location is in that scene.
		/// </summary>
		public static LocationData GetLocationDataFromSceneName(string sceneName)
		{
			LocationData[] locations = Instance.scenes;
			for (int i = 0; i < locations.Length; ++i)
			{
				if (locations[i].GetUnitySceneName() == sceneName)
				{
					return locations[i];
				}
			}

			return null;
		}

		public static string GetLoadScene()
		{
			LocationData[] locations = Instance.scenes;
			return locations.Length > 0 ? locations[0].GetUnitySceneName() : string.Empty;
		}

		public static string GetDefaultScene()
		{
			if (!string.IsNullOrEmpty(Instance.defaultScene))
			{
				return Instance.defaultScene;
			}

			LocationData[] locations = Instance.scenes;
			return locations.Length > 1 ? locations[1].GetUnitySceneName() : GetLoadScene();
		}

		/// <summary>
		/// Makes the list match the scenes in the build, in build order.
		/// </summary>
		public static void UpdateScenesInBuild()
		{
			Instance.MatchScenesInBuild();
		}

		public static void ClearInstance()
		{
			Destroy();
		}

		protected override string GetAssetName()
		{
			return gameScenesAssetName;
		}

		protected override void OnCreate()
		{
			if (scenes == null || scenes.Length == 0)
			{
				scenes = new LocationData[0];
				MatchScenesInBuild();
			}
		}

		/// <summary>
		/// A scene that had a location keeps it, with its settings; a new scene gets a location
		/// named after it.
		/// </summary>
		private void MatchScenesInBuild()
		{
			Dictionary<string, LocationData> known = new Dictionary<string, LocationData>();
			foreach (LocationData location in scenes)
			{
				known[location.GetUnitySceneName()] = location;
			}

			List<LocationData> locations = new List<LocationData>();
			for (int i = 0; i < SceneManager.sceneCountInBuildSettings; ++i)
			{
				string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
				string sceneName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
				LocationData location;
				if (!known.TryGetValue(sceneName, out location))
				{
					location = new LocationData();
					location.LocationName = sceneName;
				}

				location.scenePath = scenePath;
				locations.Add(location);
			}

			scenes = locations.ToArray();
		}
	}
}
