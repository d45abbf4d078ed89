/*
 * On Android, asks a static Java service to delete the user and reports the result through
 * AdminHandler's events. On other platforms DeleteUser returns without running either callback.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Adminサービス
	/// </summary>
	public class AdminAndroidService : IAdminService
	{
		public void DeleteUser(Action onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Both callbacks are added to the handler's events before the Java call, so they
				// are in place when the result is raised.
				AdminHandler.didDeleteUserEvent += onSuccess;
				AdminHandler.didDeleteUserFailEvent += onError;
				
				Call("deleteUser");
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.AdminService");
			classObject.CallStatic(service, args);
		}
	}
}
