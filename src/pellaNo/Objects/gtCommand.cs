using System.Collections.Generic;

namespace pellaNo.Objects
{
	/// <summary>
	/// One command of a command buffer: its name and its named parameters.
	/// </summary>
	public class gtCommand
	{
		private readonly string name;
		private readonly Dictionary<string, object> parameters;

		public gtCommand(string name, Dictionary<string, object> parameters)
		{
			this.name = name;
			this.parameters = parameters ?? new Dictionary<string, object>();
		}

		public string Name
		{
			get { return name; }
		}

		public Dictionary<string, object> Parameters
		{
			get { return parameters; }
		}
	}
}
