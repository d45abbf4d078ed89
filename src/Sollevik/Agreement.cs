namespace Sollevik
{
	/// <summary>
	/// A policy document of the platform; Type names which one (use_policy, trade_law, privacy_policy, currency).
	/// </summary>
	public class Agreement : Model
	{
		public string Type { get; set; }
	}
}
