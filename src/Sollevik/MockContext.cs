using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// What the mock services share: the signed-in user (from the platform's session), the failures the
	/// mock settings ask for, and the app's and device's names.
	/// </summary>
	internal static class MockContext
	{
		/// <summary>
		/// The guid of the signed-in user, or null before sign-in.
		/// </summary>
		public static string CurrentGuid()
		{
			IPlatform platform = Service.GetService<IPlatform>();
			return platform == null ? null : platform.GetGuid();
		}

		/// <summary>
		/// The error a mock call answers instead of its result, or null: first a failure drawn by the
		/// mock settings (sollevik-mock), then, for a call on the user's own data, NotAuthenticated
		/// when no one is signed in.
		/// </summary>
		public static Error Check(bool needsUser)
		{
			Error error = Generator.GetMockError();
			if (error != null)
			{
				return error;
			}
			if (needsUser && CurrentGuid() == null)
			{
				return new Error(ErrorType.NotAuthenticated, "Not signed in");
			}
			return null;
		}

		public static string AppId()
		{
			return Application.bundleIdentifier;
		}

		public static string PlatformName()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
		}
	}
}
