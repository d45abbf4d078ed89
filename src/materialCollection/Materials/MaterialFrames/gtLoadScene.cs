using UnityEngine;
using pellaNo.Manager;
using pellaNo.UI;

namespace materialCollection.Materials.MaterialFrames
{
	/// <summary>
	/// The load scene's MonoBehaviour: it shows a hint text while the game manager loads, then
	/// goes on to the last save location. isChangingScenes stays true once the scene change has
	/// been started, so it is started only once.
	/// </summary>
	public class gtLoadScene : MonoBehaviour
	{
		public gtUIText hintText;

		protected bool isChangingScenes = false;

		public virtual void Start()
		{
			isChangingScenes = false;
		}

		public virtual void Update()
		{
			if (isChangingScenes || gtGameManager.instance == null || gtGameManager.instance.IsLoading)
			{
				return;
			}

			// LoadLastSaveLocation returns false while the manager is still loading, so this is
			// asked again on the next frame.
			isChangingScenes = gtGameManager.instance.LoadLastSaveLocation();
		}
	}
}
