using UnityEngine;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// Tutorial finger in the main scene that points the player to scroll left. Quest events show
	/// and hide it.
	/// </summary>
	public class Finger_MoveLeft : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
