using System;
using BestHTTP;
using Sollevik.SollevikRestAPI;

namespace Sollevik
{
	/// <summary>
	/// Deletes the signed-in user at the platform (the URL of sollevik-web), off the phone; its session
	/// ends with it.
	/// </summary>
	public class AdminWebService : IAdminService
	{
		public void DeleteUser(Action onSuccess, Action<Error> onError)
		{
			IPlatform platform = Service.GetService<IPlatform>();
			RestClient.Send<Model>(HTTPMethods.Delete, "/user", null, platform.GetSession(), (model) => {
				PlatformWeb web = platform as PlatformWeb;
				if (web != null) {
					web.SetSession(null, null);
				}
				if (onSuccess != null) onSuccess();
			}, onError);
		}
	}
}
