
namespace App.Model.Master
{
	/// <summary>
	/// A product of the app's store as the app shows it: its name and its price.
	/// </summary>
	public class AppProduct : ModelBase
	{
		public string Name;

		public int Payment;
	}
}
