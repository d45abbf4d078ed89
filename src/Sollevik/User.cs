/*
 * Plain data for one platform user: a guid, nickname, first and last name and birthday, all as
 * strings.
 */
namespace Sollevik
{
	/// <summary>
	/// A platform user.
	/// </summary>
	public class User : Model
	{
		public string Guid { get; set; }
		public string Nickname { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Birthday { get; set; }
	}
}
