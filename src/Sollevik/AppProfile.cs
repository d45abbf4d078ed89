/*
 * A user's profile in one app. The mock keys it by Guid and AppId, and fills Params with an empty
 * list when Update gets none.
 */
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// A user's profile in one app.
	/// </summary>
	public class AppProfile : Model
	{
		public string Guid { get; set; }
		public string AppId { get; set; }
		public string Level { get; set; }
		public string Nickname { get; set; }
		public string Birthday { get; set; }
		public string Url { get; set; }
		public string AvatarUrl { get; set; }
		public List<AppProfileModel.Param> Params { get; set; }
	}
}
