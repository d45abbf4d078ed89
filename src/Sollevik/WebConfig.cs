namespace Sollevik
{
	/// <summary>
	/// The web services' settings (Resources/sollevik-web): the base URL of the platform's REST API.
	/// When it is set, Service uses the web factory; when it is empty, the mock factory.
	/// </summary>
	public class WebConfig
	{
		public string Url { get; set; }
	}
}
