using UnityEngine;
using JsonFx;

namespace Sollevik
{
	/// <summary>
	/// The platform on an Android phone: the native SDK keeps the session. Init starts it and makes the
	/// object whose handlers get the native side's answers (UnitySendMessage to HandlerObjectName).
	/// Off the phone it does nothing and knows no session.
	/// </summary>
	public class PlatformAndroid : IPlatform
	{
		public const string HandlerObjectName = "SollevikHandler";

		private GameObject handlerObject;

		public void Init()
		{
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}

			if (handlerObject == null) {
				handlerObject = new GameObject(HandlerObjectName);
				handlerObject.AddComponent<AdminHandler>();
				handlerObject.AddComponent<AgeVerificationHandler>();
				handlerObject.AddComponent<AgreementHandler>();
				handlerObject.AddComponent<AppProfilesHandler>();
				handlerObject.AddComponent<AuthorizationHandler>();
				handlerObject.AddComponent<CommunityHandler>();
				handlerObject.AddComponent<FriendHandler>();
				handlerObject.AddComponent<InheritCodeHandler>();
				handlerObject.AddComponent<PurchaseHandler>();
				handlerObject.AddComponent<PushHandler>();
				handlerObject.AddComponent<RmsHandler>();
				handlerObject.AddComponent<SnsHandler>();
				handlerObject.AddComponent<TermsHandler>();
				handlerObject.AddComponent<UserHandler>();
				handlerObject.AddComponent<WalletHandler>();
				Object.DontDestroyOnLoad(handlerObject);
			}

			SdkConfig sdk = ConfigUtility.GetSdk();
			Call("init", new object[]{HandlerObjectName, sdk.ApiKey, sdk.Store});
		}

		public Session GetSession()
		{
			string json = Get("getSession");
			if (string.IsNullOrEmpty(json)) {
				return null;
			}
			return JsonReader.Deserialize<Session>(json);
		}

		public string GetGuid()
		{
			return Get("getGuid");
		}

		public string GetLanguage()
		{
			return Get("getLanguage");
		}

		public string GetStore()
		{
			return Get("getStore");
		}

		public string GetAppVersion()
		{
			return Get("getAppVersion");
		}

		public string GetCountry()
		{
			return Get("getCountry");
		}

		/// <summary>
		/// A string from the native platform; null off the phone.
		/// </summary>
		private string Get(string method)
		{
			if (Application.platform != RuntimePlatform.Android) {
				return null;
			}
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.Platform");
			return classObject.CallStatic<string>(method);
		}

		private void Call(string service, params object[] args)
		{
			Debug.Log("Call " + service);
			AndroidJavaClass classObject = new AndroidJavaClass("jp.sollevik.sdk.unity.Platform");
			classObject.CallStatic(service, args);
		}
	}
}
