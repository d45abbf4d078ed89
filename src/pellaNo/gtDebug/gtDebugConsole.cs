using System.Collections.Generic;
using UnityEngine;

namespace pellaNo.gtDebug
{
	/// <summary>
	/// The debug console: the commands registered by name, each with its help text and group, and
	/// the console's output, which goes to the game log.
	/// </summary>
	public static class gtDebugConsole
	{
		private class Command
		{
			public string name;
			public string help;
			public string group;
			public gtCommandInterpreter.DebugCommandCallback callback;
		}

		private static Dictionary<string, Command> commands = new Dictionary<string, Command>();

		/// <summary>
		/// Registers a command; a command added again under the same name replaces the earlier one.
		/// </summary>
		public static void AddCommand(string name, string help, string group, gtCommandInterpreter.DebugCommandCallback callback)
		{
			Command command = new Command();
			command.name = name;
			command.help = help;
			command.group = group;
			command.callback = callback;
			commands[name] = command;
		}

		public static void Log(string message)
		{
			Debug.Log("[console] " + message);
		}
	}
}
