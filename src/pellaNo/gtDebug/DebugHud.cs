using UnityEngine;

namespace pellaNo.gtDebug
{
	/// <summary>
	/// The debug overlay. AlwaysDisplayHud switches its permanent display on and off; isActive
	/// tells whether it is being displayed.
	/// </summary>
	public class DebugHud : MonoBehaviour
	{
		private bool alwaysDisplay;

		public bool isActive
		{
			get { return alwaysDisplay && gameObject.activeInHierarchy; }
		}

		public void AlwaysDisplayHud()
		{
			alwaysDisplay = !alwaysDisplay;
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}
	}
}
