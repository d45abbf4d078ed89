using System;
using System.Collections.Generic;
using BestHTTP;
using Sollevik.SollevikRestAPI;

namespace Sollevik
{
	/// <summary>
	/// Sign-in at the platform (the URL of sollevik-web), off the phone. The device signs in with its
	/// own id (DeviceCredential.Uiid); the session the platform answers goes to PlatformWeb.
	/// Account, SNS and mail logins and the account settings are the platform's web pages, shown in the
	/// SDK's WebView.
	/// </summary>
	public class AuthorizationWebService : IAuthorizationService
	{
		public void AuthorizeWithDevice(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			Dictionary<string, string> fields = DeviceFields(lang);
			Authorize("/authorize/device", fields, lang, onSuccess, onError);
		}

		public void AuthorizeWithAccount(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			OpenLogin(WebView.URL_USER_ENISHLOGIN, lang, onSuccess, onCancel, onError);
		}

		/// <summary>
		/// Moves the user of a transfer code to this device.
		/// </summary>
		public void AuthorizeWithCode(string code, string password, string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			Dictionary<string, string> fields = DeviceFields(lang);
			fields["code"] = code;
			fields["password"] = password;
			Authorize("/authorize/code", fields, lang, onSuccess, onError);
		}

		/// <summary>
		/// Takes the account back with a recovery token.
		/// </summary>
		public void Reset(string resetToken, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			Dictionary<string, string> fields = DeviceFields(null);
			fields["reset_token"] = resetToken;
			Authorize("/authorize/reset", fields, null, onSuccess, onError);
		}

		public void LoginByFacebook(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			OpenLogin(WebView.URL_EXTERNALS_LOGINBY_FACEBOOK, lang, onSuccess, onCancel, onError);
		}

		public void LoginByTwitter(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			OpenLogin(WebView.URL_EXTERNALS_LOGINBY_TWITTER, lang, onSuccess, onCancel, onError);
		}

		public void LoginByMailAddress(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			OpenLogin(WebView.URL_USER_LOGIN, lang, onSuccess, onCancel, onError);
		}

		public void AccountSetting(Action onSuccess, Action onCancel, Action<Error> onError)
		{
			new WebView().Open<object>(PageUrl(WebView.URL_USER_SETTING, null), (result) => {
				if (onSuccess != null) onSuccess();
			}, onCancel, onError);
		}

		private void Authorize(string path, Dictionary<string, string> fields, string lang, Action<Session> onSuccess, Action<Error> onError)
		{
			RestClient.Send<Session>(HTTPMethods.Post, path, fields, null, (session) => {
				if (session == null || string.IsNullOrEmpty(session.SessionId)) {
					if (onError != null) onError(new Error(ErrorType.InvalidModel, "The platform gave no session"));
					return;
				}
				SetSession(session, lang);
				if (onSuccess != null) onSuccess(session);
			}, onError);
		}

		private void OpenLogin(string page, string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			new WebView().Open<Session>(PageUrl(page, lang), (session) => {
				SetSession(session, lang);
				if (onSuccess != null) onSuccess(session);
			}, onCancel, onError);
		}

		/// <summary>
		/// A page of the platform, told the device and, once signed in, the session.
		/// </summary>
		private string PageUrl(string page, string lang)
		{
			WebConfig web = ConfigUtility.GetWeb();
			string url = (web == null || web.Url == null ? string.Empty : web.Url.TrimEnd('/')) + page
				+ "?" + CredentialType.Uiid + "=" + Uri.EscapeDataString(DeviceCredential.Uiid);
			if (!string.IsNullOrEmpty(lang)) {
				url += "&lang=" + Uri.EscapeDataString(lang);
			}
			Session session = Service.GetService<IPlatform>().GetSession();
			if (session != null && !string.IsNullOrEmpty(session.SessionId)) {
				url += "&session_id=" + Uri.EscapeDataString(session.SessionId);
			}
			return url;
		}

		private static Dictionary<string, string> DeviceFields(string lang)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["credential_type"] = CredentialType.Uiid;
			fields["credential"] = DeviceCredential.Uiid;
			if (!string.IsNullOrEmpty(lang)) {
				fields["lang"] = lang;
			}
			return fields;
		}

		private static void SetSession(Session session, string lang)
		{
			PlatformWeb platform = Service.GetService<IPlatform>() as PlatformWeb;
			if (platform != null) {
				platform.SetSession(session, lang);
			}
		}
	}
}
