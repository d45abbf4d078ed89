using System.Globalization;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// The platform off the phone, for the web services: it keeps the session the platform
	/// gave to AuthorizationWebService.
	/// </summary>
	public class PlatformWeb : IPlatform
	{
		private Session session;
		private string language = "ja";

		public void Init()
		{
			WebConfig web = ConfigUtility.GetWeb();
			Logger.Log("PlatformWeb", "device " + DeviceCredential.Uiid + ", platform at " + (web == null ? null : web.Url));
		}

		public Session GetSession()
		{
			return session;
		}

		public string GetGuid()
		{
			return session == null ? null : session.Guid;
		}

		public string GetLanguage()
		{
			return language;
		}

		public string GetStore()
		{
			SdkConfig sdk = ConfigUtility.GetSdk();
			return sdk == null ? null : sdk.Store;
		}

		public string GetAppVersion()
		{
			return Application.version;
		}

		public string GetCountry()
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}

		/// <summary>
		/// Signs in (a session) or out (null); lang is the language the user signed in with.
		/// </summary>
		internal void SetSession(Session signedIn, string lang)
		{
			session = signedIn;
			if (!string.IsNullOrEmpty(lang))
			{
				language = lang;
			}
		}
	}
}
