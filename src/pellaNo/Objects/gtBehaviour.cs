using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// The MonoBehaviour base of the framework's scene behaviours (NavigationButton); it adds
	/// nothing to MonoBehaviour that its users call.
	/// </summary>
	public class gtBehaviour : MonoBehaviour
	{
	}
}
