namespace Sollevik
{
	/// <summary>
	/// Holds the parts of an app profile.
	/// </summary>
	public class AppProfileModel
	{
		/// <summary>
		/// One app-defined parameter of a profile (IAppProfilesService.Update).
		/// </summary>
		public class Param
		{
		}
	}
}
