using UnityEngine;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// The notice balloon on a navigation button, an object named "NavButtonBalloon" under the
	/// button. It is shown while one of the button's destinations has an event that can be entered.
	/// </summary>
	public class NavButtonBalloon : MonoBehaviour
	{
		public void ShowBalloon(bool show)
		{
			gameObject.SetActive(show);
		}
	}
}
