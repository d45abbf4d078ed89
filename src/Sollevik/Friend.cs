using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// A friendship of Guid with FriendGuid, with what the friend has in apps and external services.
	/// </summary>
	public class Friend : Model
	{
		public Dictionary<string, object> Apps { get; set; }
		public Dictionary<string, object> Externals { get; set; }
		public string Guid { get; set; }
		public string FriendGuid { get; set; }
	}
}
