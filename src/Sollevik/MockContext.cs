using System;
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
		/// True when a mock call answers an error instead of its result; the error then goes to onError.
		/// The error is first a failure drawn by the mock settings (sollevik-mock), then, for a call on
		/// the user's own data, NotAuthenticated when no one is signed in.
		/// </summary>
		public static bool Fails(bool needsUser, Action<Error> onError)
		{
			Error error = Generator.GetMockError();
			if (error == null && needsUser && CurrentGuid() == null)
			{
				error = new Error(ErrorType.NotAuthenticated, "Not signed in");
			}
			if (error != null && onError != null)
			{
				onError(error);
			}
			return error != null;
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
