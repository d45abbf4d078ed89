using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Sign-in off the phone, without the platform: each device (DeviceCredential.Uiid) has its user,
	/// made at its first sign-in, and every sign-in gives a new session to PlatformMock.
	/// </summary>
	public class AuthorizationMockService : IAuthorizationService
	{
		// The user of each device: uiid -> guid.
		private static Dictionary<string, string> deviceUsers = new Dictionary<string, string>();

		public void AuthorizeWithDevice(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (MockContext.Fails(false, onError)) {
				return;
			}
			SignIn(DeviceUser(), lang, onSuccess);
		}

		/// <summary>
		/// There is no account page here: the user signs in as the device's user.
		/// </summary>
		public void AuthorizeWithAccount(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			AuthorizeWithDevice(lang, onSuccess, onCancel, onError);
		}

		/// <summary>
		/// Moves the user of a transfer code (InheritCodeMockService) to this device.
		/// </summary>
		public void AuthorizeWithCode(string code, string password, string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (MockContext.Fails(false, onError)) {
				return;
			}
			string guid = InheritCodeMockService.Redeem(code, password);
			if (guid == null) {
				if (onError != null) onError(new Error(ErrorType.InvalidCredentials, "The transfer code or its password is wrong"));
				return;
			}
			deviceUsers[DeviceCredential.Uiid] = guid;
			SignIn(guid, lang, onSuccess);
		}

		/// <summary>
		/// The mock gives out no recovery tokens, so none is valid.
		/// </summary>
		public void Reset(string resetToken, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			if (onError != null) onError(new Error(ErrorType.InvalidAccountRecoveryToken, "Unknown recovery token"));
		}

		public void LoginByFacebook(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			AuthorizeWithDevice(lang, onSuccess, onCancel, onError);
		}

		public void LoginByTwitter(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			AuthorizeWithDevice(lang, onSuccess, onCancel, onError);
		}

		public void LoginByMailAddress(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError)
		{
			AuthorizeWithDevice(lang, onSuccess, onCancel, onError);
		}

		/// <summary>
		/// There is no settings page here: it closes at once.
		/// </summary>
		public void AccountSetting(Action onSuccess, Action onCancel, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (onSuccess != null) onSuccess();
		}

		/// <summary>
		/// Forgets the users of the devices of guid (AdminMockService.DeleteUser).
		/// </summary>
		internal static void ForgetUser(string guid)
		{
			foreach (string uiid in new List<string>(deviceUsers.Keys)) {
				if (deviceUsers[uiid] == guid) {
					deviceUsers.Remove(uiid);
				}
			}
		}

		private static string DeviceUser()
		{
			string uiid = DeviceCredential.Uiid;
			string guid;
			if (!deviceUsers.TryGetValue(uiid, out guid)) {
				do {
					guid = Generator.RandomId();
				} while (deviceUsers.ContainsValue(guid) || UserMockService.Find(guid) != null);
				deviceUsers[uiid] = guid;
			}
			return guid;
		}

		private static void SignIn(string guid, string lang, Action<Session> onSuccess)
		{
			UserMockService.Ensure(guid);
			Session session = new Session() {
				SessionId = Generator.RandomString(32),
				Guid = guid,
				ExpDate = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd H:mm:ss")
			};
			PlatformMock platform = Service.GetService<IPlatform>() as PlatformMock;
			if (platform != null) {
				platform.SetSession(session, lang);
			}
			if (onSuccess != null) onSuccess(session);
		}
	}
}
