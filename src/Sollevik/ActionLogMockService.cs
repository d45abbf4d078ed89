using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// The action log, off the phone: the entries go to the log.
	/// </summary>
	public class ActionLogMockService : IActionLogService
	{
		private string userId;

		public void SetUserId(string userId)
		{
			this.userId = userId;
		}

		public void LogBoot()
		{
			Write("boot");
		}

		public void LogTap(string src, string dst)
		{
			Write("tap " + src + " -> " + dst);
		}

		public void LogEvent(string type, Dictionary<string, string> parameters)
		{
			Write("event " + type + " " + (parameters == null ? "{}" : JsonFx.JsonWriter.Serialize(parameters)));
		}

		private void Write(string entry)
		{
			Logger.Log("ActionLog", "[" + userId + "] " + entry);
		}
	}
}
