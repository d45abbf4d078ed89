namespace Sollevik
{
	/// <summary>
	/// The platform off the phone, for the web services: it keeps, as PlatformMock does, the session
	/// the platform gave to AuthorizationWebService.
	/// </summary>
	public class PlatformWeb : PlatformMock
	{
		public override void Init()
		{
			WebConfig web = ConfigUtility.GetWeb();
			Logger.Log("PlatformWeb", "device " + DeviceCredential.Uiid + ", platform at " + (web == null ? null : web.Url));
		}
	}
}
