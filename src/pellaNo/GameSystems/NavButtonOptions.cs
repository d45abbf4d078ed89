using pellaNo.UI;
using pellaNo.Manager;
using UnityEngine;
using pellaNo.Sound;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// Class for options where the user can choose the destination of the location they want to go to.
	/// The player will either be redirected to a certain location or be able to choose between multiple locations.
	/// This way is controlled by variables.
	/// This is not to be confused with the <see cref="EntranceManager"/>, which uses a toolkit static button and puts it in
	/// another mode
	/// </summary>
	[RequireComponent(typeof(NavigationButton))]
	public abstract class NavButtonOptions : MonoBehaviour
	{
        /// <summary>
        /// Read by subclasses.
        /// </summary>
        public bool IgnoreCosts;

		protected NavigationButton navButton;
		protected bool isShowingOptions;

		/// <summary>
		/// Called by NavigationButton only in play mode, when more than one target exists and no
		/// project is active.
		/// </summary>
		public abstract void SetupLocationChoices();

		public abstract void OpenLocationChoices();

		/// <summary>
		/// The result indexes NavigationButton.targetLocationNames; -1 means no project location.
		/// </summary>
		public abstract int CheckLocationForProject();

		public abstract void CloseLocationChoices(gtEvent pEvent);

		public abstract void RemoveOptionButton(gtTweenEvent pEvent);

		/// <summary>
		/// The NavigationButton is guaranteed by RequireComponent, so navButton is set whenever
		/// this component exists.
		/// </summary>
		public void Awake()
		{
			navButton = gameObject.GetComponent<NavigationButton>();
		}
	}
}
