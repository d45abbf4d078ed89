using System;
using System.Collections;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Push registration, off the phone: the device gets a token, kept across registrations. No
	/// notification comes here, so the notification callbacks are never called.
	/// </summary>
	public class PushMockService : IPushService
	{
		private static Dictionary<string, PushToken> tokens = new Dictionary<string, PushToken>();

		public void Register(RemoteNotificationTypes notificationTypes,
		                     Action<PushToken> onSuccess,
		                     Action<Error> onError,
		                     Action<string, Hashtable> onLaunchFromRemoteNotification,
		                     Action<string, Hashtable> onReceiveRemoteNotification)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string uiid = DeviceCredential.Uiid;
			PushToken token;
			if (!tokens.TryGetValue(uiid, out token)) {
				token = new PushToken() {
					Uiid = uiid,
					Platform = MockContext.PlatformName(),
					Token = Generator.RandomString(32),
					InsDate = Generator.Now()
				};
				tokens[uiid] = token;
			}
			token.Guid = MockContext.CurrentGuid();
			token.LastModDate = Generator.Now();
			if (onSuccess != null) onSuccess(token);
		}
	}
}
