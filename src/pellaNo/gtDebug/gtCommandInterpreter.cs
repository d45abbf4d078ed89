namespace pellaNo.gtDebug
{
	/// <summary>
	/// The debug console's command form: a command is handed its own name and the words typed
	/// after it, and answers with the text the console prints.
	/// </summary>
	public class gtCommandInterpreter
	{
		public delegate string DebugCommandCallback(string commandName, string[] args);
	}
}
