using System;

namespace Sollevik
{
	/// <summary>
	/// Deletes the signed-in user, off the phone: the user, its devices' sign-in and the session go.
	/// </summary>
	public class AdminMockService : IAdminService
	{
		public void DeleteUser(Action onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			AuthorizationMockService.ForgetUser(guid);
			UserMockService.Remove(guid);
			PlatformMock platform = Service.GetService<IPlatform>() as PlatformMock;
			if (platform != null) {
				platform.SetSession(null, null);
			}
			if (onSuccess != null) onSuccess();
		}
	}
}
