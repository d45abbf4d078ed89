/*
 * Forwards app-profile requests to a native Android class. On Android, each method adds its
 * callbacks to AppProfilesHandler's static events and calls the Java static method get, getList or
 * update. Elsewhere it does nothing and no callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用AppProfilesサービス
	/// </summary>
	public class AppProfilesAndroidService : IAppProfilesService
	{
		public void Get(string guid, string appId, Action<AppProfile> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AppProfilesHandler.didGetEvent += onSuccess;
				AppProfilesHandler.didFailEvent += onError;
				
				// The object array is taken as the params array itself, so the Java method gets
				// two arguments, guid then appId, not one array.
				Call("get", new object[]{guid, appId});
			}
		}

		public void GetList(string[] guids, string appId, Action<ModelList<AppProfile>> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				AppProfilesHandler.didGetListEvent += onSuccess;
				AppProfilesHandler.didFailEvent += onError;
				
				// The whole guids array goes across as a single argument, followed by appId.
				Call("getList", new object[]{guids, appId});
			}
		}

		public void Update(
			string level, string nickname, string url, string avatarUrl, string birthday,
			List<AppProfileModel.Param> paramList,
			Action<AppProfile> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// Update answers through didUpdateEvent, which is separate from didGetEvent, but
				// it shares didFailEvent with Get and GetList.
				AppProfilesHandler.didUpdateEvent += onSuccess;
				AppProfilesHandler.didFailEvent += onError;
				
				// The parameters cross to the native side as one JSON array.
				Call("update", new object[]{level, nickname, url, avatarUrl, birthday, JsonFx.JsonWriter.Serialize(paramList)});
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
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.AppProfilesService");
			classObject.CallStatic(service, args);
		}
	}
}
