namespace Sollevik
{
	/// <summary>
	/// The SDK's settings (Resources/sollevik-sdk): the app's API key for the platform and the store the
	/// build is for.
	/// </summary>
	public class SdkConfig
	{
		public string ApiKey { get; set; }
		public string Store { get; set; }
	}
}
