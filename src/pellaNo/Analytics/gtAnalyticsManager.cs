using pellaNo.Objects;

namespace pellaNo.Analytics
{
	/// <summary>
	/// The analytics component the game manager creates from its prefab and keeps with its other
	/// components. The game reports its events through the Adjust and Asat plug-ins directly, so
	/// this component adds nothing to the base component's life cycle.
	/// </summary>
	public class gtAnalyticsManager : gtComponent
	{
	}
}
