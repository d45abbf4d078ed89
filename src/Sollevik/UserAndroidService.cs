using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Userサービス
	/// </summary>
	public class UserAndroidService : IUserService
	{
		/// <summary>
		/// ユーザー情報取得
		/// </summary>
		/// <param name="guid">ユーザのGUID</param>
		/// <param name="onSuccess">取得成功時のコールバック</param>
		/// <param name="onError">取得失敗時のコールバック</param>
		public void Get(string guid, System.Action<User> onSuccess, System.Action<Error> onError)
		{
			// Off Android nothing is subscribed or called, so neither callback ever fires.
			if (Application.platform == RuntimePlatform.Android) {
				// Handlers are static events, so overlapping Get calls add every caller's callback
				// to the same reply.
				UserHandler.didGetEvent += onSuccess;
				UserHandler.didFailEvent += onError;
				
				Call("get", new object[]{guid});
			}
		}

		/// <summary>
		/// ユーザー一覧取得
		/// </summary>
		/// <param name="guids">ユーザのGUID一覧</param>
		/// <param name="onSuccess">取得成功時のコールバック</param>
		/// <param name="onError">取得失敗時のコールバック</param>
		public void GetList(string[] guids, System.Action<ModelList<User>> onSuccess, System.Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				UserHandler.didGetListEvent += onSuccess;
				UserHandler.didFailEvent += onError;
				
				// The whole array goes inside an object array, so the native method receives one
				// array argument instead of one argument per GUID.
				Call("getList", new object[]{guids});
			}
		}

		/// <summary>
		/// サービスのコール
		/// </summary>
		/// <param name="service">Service.</param>
		/// <param name="args">Arguments.</param>
		private void Call(string service, params object[] args)
		{

			// Each call builds a new AndroidJavaClass for the UserService class name and never
			// reuses it.
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.UserService");
			classObject.CallStatic(service, args);
		}
	}
}
