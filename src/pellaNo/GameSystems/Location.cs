using UnityEngine;
using pellaNo.Rendering;
using pellaNo.Manager;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// A Location script is a MonoBehaviour object that allows the game system to identify
	/// </summary>
	public class Location : MonoBehaviour
	{
		#region Variables

		/// <summary>
		/// The main flash scene in scene.
		/// </summary>
		public FlashScene mainScene;

        [HideInInspector]
        public bool hasActiveProject;

		private string sceneName;
		/// <summary>
		/// The name of the unity scene file that this Location script is in
		/// </summary>
		public string SceneName { get { return sceneName; } }

		private string locationName;
		/// <summary>
		/// The name of the location as listed in the <see cref="pellaNo.Manager.gtGameManager"/> list
		/// </summary>
		public string LocationName { get { return locationName; } }

		private static Location claimedBy;
		private static int claimedFrame = -1;
		#endregion

		#region Public methods

		/// <summary>
		/// Call early to initialilze stuffs
		/// </summary>
		void Awake()
		{
			// Outside play mode there may be no game manager yet, and the location lookups below
			// need one.
			if(!Application.isPlaying && gtGameManager.instance == null) 
			{
				gtGameManager.CreateGameManager();
			}
			//have to take care of Location components existed more than once
			Location[] locs = GameObject.FindObjectsOfType<Location>();
			// Only one Location may live at a time; every other Location object, along with its
			// whole GameObject, is destroyed so this one owns currentLocation.
			if(locs != null && locs.Length > 1) {
				// Another Location already claimed this frame and marked this one for destruction.
				if(claimedFrame == Time.frameCount && claimedBy != null && claimedBy != this) return;
				claimedBy = this;
				claimedFrame = Time.frameCount;
				for(int i=0; i<locs.Length; i++) {
					if(locs[i]==this) continue;
					Destroy(locs[i].gameObject);//just kill locs thats not mine
				}
			}
			
			sceneName = Application.loadedLevelName;
			LocationData locData = null;
			if (!string.IsNullOrEmpty(sceneName)) {
				locData = gtGameManager.GetLocationDataFromSceneName(sceneName);
			}
			else {
				// With an empty scene name no lookup is possible, so the method stops here and
				// never registers this location or runs quest checks.
				locationName = "--Scene name is empty--";
				gtLogger.LogWarning("game", "The scene that this location is in has no name! Save this scene and add it to the scene list in Unity's build settings");
				return;
			}
			if (locData != null) {
				locationName = locData.LocationName;
			}
			else {
				// An unknown scene keeps its placeholder name and returns early, so
				// currentLocation is left pointing at whatever it held before.
				locationName = "--No game manager location found: " + sceneName + "--";
				gtLogger.LogWarning("game", "Location : " + sceneName + " couldn't be found in the game manager scene list! Add this scene to the scene list in Unity's build settings");
				return;
			}
			// Setting this before the quest check lets goal handlers read the new current
			// location.
			gtGameManager.currentLocation = this;

            hasActiveProject = gtVariableTable.GetValue(gtHelpers.Hash("has_project")) == 1;

			// Check if there are any goals that can be cleared, caused by traveling to this location
			if (QuestDataManager.Exists())
			{
				// The goal is keyed by the hashes of "location" and the scene name; both trailing
				// arguments are zero.
				QuestDataManager.Instance.GoalProgressCheck(gtHelpers.Hash("location"), gtHelpers.Hash(sceneName), 0, 0);
			}
		}

		void Start()
		{
			gtLogger.Log("Location.cs Application.loadedLevelName: " + Application.loadedLevelName);
			// When no FlashScene is assigned, it is looked up on a GameObject named after the
			// loaded scene; the "loadscene" scene is skipped.
			if(mainScene == null && Application.loadedLevelName != "loadscene") {
				GameObject sceneObject = GameObject.Find(Application.loadedLevelName);
				if(sceneObject != null) {
					mainScene = sceneObject.GetComponent<FlashScene>();
					if(mainScene == null) {
						gtLogger.LogWarning("objects", "Attach a FlashScene to " + gameObject.name);
					}
				}
			}
			if(mainScene != null) {
				mainScene.enabled = true;
			}

			// The transition is ended only after the main scene has been enabled.
			gtGameManager.EndSceneTransition();
		}

		public virtual void ExitLocation()
		{

		}

		#endregion

	}
}
