using System.Globalization;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// The platform off the phone, for the mock services: it keeps the session that
	/// AuthorizationMockService signs in with. PlatformWeb keeps its session the same way.
	/// </summary>
	public class PlatformMock : IPlatform
	{
		private Session session;
		private string language = "ja";

		public virtual void Init()
		{
			Logger.Log("PlatformMock", "device " + DeviceCredential.Uiid);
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
