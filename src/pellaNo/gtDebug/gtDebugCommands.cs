using pellaNo.Objects;

namespace pellaNo.gtDebug
{
	/// <summary>
	/// The framework's own debug commands, made by the game manager at start-up. The game adds its
	/// commands through ExampleDebugCommandManager, so this set is empty.
	/// </summary>
	public class gtDebugCommands : gtSingleton<gtDebugCommands>
	{
	}
}
