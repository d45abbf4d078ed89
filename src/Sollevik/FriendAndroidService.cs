/*
 * Forwards each friend request to static methods of the native Android FriendService class and
 * lets FriendHandler report the answer. Each method first adds its callbacks to FriendHandler's
 * static events and then makes the native call, so the subscribers are in place before any answer
 * can arrive. Off Android every method does nothing, and neither callback is ever called.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用Friendサービス
	/// </summary>
	public class FriendAndroidService : IFriendService
	{
		public void Add(string friendId, Action<Friend> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				FriendHandler.didAddEvent += onSuccess;
				FriendHandler.didFailEvent += onError;
				
				Call("add", new object[]{friendId});
			}
		}

		public void Get(string friendId, Action<Friend> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				FriendHandler.didGetEvent += onSuccess;
				FriendHandler.didFailEvent += onError;
				
				Call("get", new object[]{friendId});
			}
		}

		public void Remove(string friendId, Action<Delete> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				FriendHandler.didRemoveEvent += onSuccess;
				FriendHandler.didFailEvent += onError;
				
				Call("remove", new object[]{friendId});
			}
		}

		public void GetList(string guid, int limit, int offset, string filter, Action<ModelList<Friend>> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				FriendHandler.didGetListEvent += onSuccess;
				FriendHandler.didFailEvent += onError;
				
				Call("getList", new object[]{guid, limit, offset, filter});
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
			// A new class handle is made on every call, and CallStatic invokes the static method
			// of the given name with the arguments in order.
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.FriendService");
			classObject.CallStatic(service, args);
		}
	}
}
