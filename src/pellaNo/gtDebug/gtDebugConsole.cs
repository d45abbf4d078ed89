using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.gtDebug
{
	/// <summary>
	/// The debug console: the commands registered by name, each with its help text and group, and
	/// the console's output, which goes to the game log. A debug build makes the console's object
	/// (DebugConsole) with the first command: a line typed into its input field runs when editing
	/// ends (SubmitCommand).
	/// </summary>
	public class gtDebugConsole : MonoBehaviour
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
		/// The console of a debug build; null in a release build.
		/// </summary>
		public static gtDebugConsole Instance { get; private set; }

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
			if (Debug.isDebugBuild && Instance == null)
			{
				DontDestroyOnLoad(new GameObject("DebugConsole", typeof(InputField), typeof(gtDebugConsole)));
			}
		}

		public static void Log(string message)
		{
			Debug.Log("[console] " + message);
		}

		void Awake()
		{
			Instance = this;
			GetComponent<InputField>().onEndEdit.AddListener(SubmitCommand);
		}

		/// <summary>
		/// Runs a typed line: its first word names the command, the words after it are the
		/// command's arguments. The line and the command's answer go to the console's output.
		/// </summary>
		public void SubmitCommand(string line)
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			Log("> " + line);
			Command command;
			if (!commands.TryGetValue(words[0], out command))
			{
				Log("Unknown command: " + words[0]);
				return;
			}
			string[] args = new string[words.Length - 1];
			Array.Copy(words, 1, args, 0, args.Length);
			Log(command.callback(words[0], args));
		}
	}
}
