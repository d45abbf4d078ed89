/*
 * Each method first adds the caller's callbacks to SnsHandler's static events, then calls the
 * static Java method of the matching name through AndroidJavaClass. SnsHandler fires those events
 * and clears them when the answer arrives. The subscription comes before Call so an answer has a
 * subscriber to reach. The connect methods share didConnectEvent, the info methods share
 * didGetInfoEvent and the post methods share didPostEvent. Two such requests in flight therefore
 * both receive the first answer. On any other platform every method does nothing, and neither
 * callback is called.
 */
using System;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Android用SNSサービス
	/// </summary>
	public class SnsAndroidService : ISnsService
	{
		public void ConnectedProviders(Action<ModelList<UserSNS>> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				// += appends to any subscribers still pending from an earlier request. Only
				// SnsHandler setting the events to null empties them.
				SnsHandler.didConnectedProvidersEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				// No arguments are passed, so the Java method is called with an empty parameter
				// list.
				Call("connectedProviders");
			}
		}

		public void ConnectToFacebook(Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didConnectEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("connectToFacebook");
			}
		}

		public void ConnectToTwitter(Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didConnectEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("connectToTwitter");
			}
		}

		public void DisconnectFacebook(Action<Delete> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didDisconnectEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("disconnectFacebook");
			}
		}

		public void DisconnectTwitter(Action<Delete> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didDisconnectEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("disconnectTwitter");
			}
		}

		public void GetFacebookInfo(Action<UserSNS> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didGetInfoEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("getFacebookInfo");
			}
		}

		public void GetTwitterInfo(Action<UserSNS> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didGetInfoEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("getTwitterInfo");
			}
		}

		public void PostToFacebook(string message, Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didPostEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				// The message text is passed as the Java method's single argument.
				Call("postToFacebook", new object[]{message});
			}
		}

		public void PostToTwitter(string message, Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didPostEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("postToTwitter", new object[]{message});
			}
		}

		public void PostToFacebook(PostFacebook post, Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didPostEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				// The post object is serialized by JsonFx and sent as one JSON string, under the
				// same Java method name as the plain-message overload.
				Call("postToFacebook", new object[]{JsonFx.JsonWriter.Serialize(post)});
			}
		}

		public void PostToTwitter(PostTwitter post, Action<Model> onSuccess, Action<Error> onError)
		{
			if (Application.platform == RuntimePlatform.Android) {
				SnsHandler.didPostEvent += onSuccess;
				SnsHandler.didFailEvent += onError;
				
				Call("postToTwitter", new object[]{JsonFx.JsonWriter.Serialize(post)});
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
			// The Java class is looked up by its full name on every call. CallStatic passes args
			// as the method's parameters.
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.services.SnsService");
			classObject.CallStatic(service, args);
		}
	}
}
