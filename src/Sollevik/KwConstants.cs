/*
 * Status codes and service interfaces the game uses to reach its backend and platform features,
 * from users, profiles and social networks to payments, push and action logs. Most calls return
 * void and report through an onSuccess callback with a typed model or an onError callback with an
 * Error. Some also take onCancel or separate event callbacks. IServiceFactory hands out
 * implementations by interface type, and IPlatform supplies the session, guid, language, store,
 * app version and country.
 */
using System;
using Sollevik;
using pellaNo;
namespace Sollevik {

	public enum HttpStatusCode
	{
		Ok = 200,
		BadRequest = 400,
		Unauthorized = 401,
		Forbidden = 403,
		NotFound = 404,
		InternalServerError = 500,

		/// <summary>
		/// Values from 10000 up are local failures and sit far above real HTTP codes. Implicit
		/// numbering gives ConnectionFailed 10001, ParserFailed 10002 and ApplicationError 10003.
		/// </summary>
		Unknown = 10000,
		ConnectionFailed,
		ParserFailed,
		ApplicationError,
	}

	public interface IServiceFactory
	{
		T	GetService<T>();
	}

	public interface IPlatform
	{
		void Init();
		
		Session GetSession();
		string GetGuid();
		string GetLanguage();
		string GetStore();
		string GetAppVersion();
		string GetCountry();
	}

	public interface IUserService
	{
		void Get(string guid, Action<User> onSuccess, Action<Error> onError);
		/// <summary>
		/// The list variant takes an array of guids and answers with a single ModelList rather than
		/// one User per guid.
		/// </summary>
		void GetList(string[] guids, Action<ModelList<User>> onSuccess, Action<Error> onError);
	}
	
	public interface IAppProfilesService
	{
		void		Get(string guid, string appId, Action<AppProfile> onSuccess, Action<Error> onError);
		void		GetList(string[] guids, string appId, Action<ModelList<AppProfile>> onSuccess, Action<Error> onError);
		/// <summary>
		/// Sends every profile field plus a list of extra parameters in one call, and reports an
		/// AppProfile on success.
		/// </summary>
		void		Update(
						string level, string nickname, string url, string avatarUrl, string birthday,
						System.Collections.Generic.List<AppProfileModel.Param> paramList,
						Action<AppProfile> onSuccess, Action<Error> onError);
	}
	
	public interface ISnsService
	{
		void ConnectedProviders(Action<ModelList<UserSNS>> onSuccess, Action<Error> onError);
		
		void ConnectToFacebook(Action<Model> onSuccess, Action<Error> onError);
		void ConnectToTwitter(Action<Model> onSuccess, Action<Error> onError);
		
		void DisconnectFacebook(Action<Delete> onSuccess, Action<Error> onError);
		void DisconnectTwitter(Action<Delete> onSuccess, Action<Error> onError);
		
		void GetFacebookInfo(Action<UserSNS> onSuccess, Action<Error> onError);
		void GetTwitterInfo(Action<UserSNS> onSuccess, Action<Error> onError);
		
		void PostToFacebook(string message, Action<Model> onSuccess, Action<Error> onError);
		void PostToTwitter(string message, Action<Model> onSuccess, Action<Error> onError);
		
		void PostToFacebook(PostFacebook post, Action<Model> onSuccess, Action<Error> onError);
		void PostToTwitter(PostTwitter post, Action<Model> onSuccess, Action<Error> onError);
	}
	
	public interface IAgreementService
	{
		void GetUsePolicy(Action<Agreement> onSuccess, Action<Error> onError);
		void GetTradeLaw(Action<Agreement> onSuccess, Action<Error> onError);
		void GetPrivacyPolicy(Action<Agreement> onSuccess, Action<Error> onError);
		void GetCurrency(Action<Agreement> onSuccess, Action<Error> onError);
		
		/// <summary>
		/// The Show methods report closing through onClose, while the Get methods deliver an
		/// Agreement.
		/// </summary>
		void ShowUsePolicy(Action<Model> onClose, Action<Error> onError);
		void ShowTradeLaw(Action<Model> onClose, Action<Error> onError);
		void ShowPrivacyPolicy(Action<Model> onClose, Action<Error> onError);
		void ShowCurrency(Action<Model> onClose, Action<Error> onError);
	}
	
	public interface IAuthorizationService
	{
		/// <summary>
		/// Each of these can end three ways: a Session on success, onCancel with no data, or an
		/// Error.
		/// </summary>
		void AuthorizeWithDevice(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);
		void AuthorizeWithAccount(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);
		void AuthorizeWithCode(string code, string password, string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);
		void Reset(string resetToken, Action<Session> onSuccess, Action onCancel, Action<Error> onError);

		void LoginByFacebook(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);
		void LoginByTwitter(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);
		void LoginByMailAddress(string lang, Action<Session> onSuccess, Action onCancel, Action<Error> onError);

		/// <summary>
		/// AccountSetting reports success without a value.
		/// </summary>
		void AccountSetting(Action onSuccess, Action onCancel, Action<Error> onError);
	}
	
	public interface ITermsService
	{
		void GetStatus(Action<Terms> onSuccess, Action<Error> onError);	// サーバからステータスを取得する
		void Agree(Action<Terms> onSuccess, Action<Error> onError);		// サーバへ利用規約に同意したことを通知する
		void ShowTerms();																// 端末に保存されたサーバからのステータスを元にWebView表示する
	}

	public interface IAgeVerificationService
	{
		/// <summary>
		/// Verify keeps a finished check that did not verify (onNotVerified) apart from a failed
		/// request (onError).
		/// </summary>
		void	Verify(Action<AgeVerification> onVerified, Action onNotVerified, Action<Error> onError);
		void	Register(string birthmonth, Action<AgeVerification> onSuccess, Action<Error> onError);
	}

	public interface IInheritCodeService
	{
		void CreateWithPassword(string password, Action<InheritCode> onSuccess, Action<Error> onError);
		/// <summary>
		/// Takes the existing code as inhertCode together with the new password.
		/// </summary>
		void UpdatePassword(string inhertCode, string password, Action<InheritCode> onSuccess, Action<Error> onError);
	}

	public interface IWebViewService
	{
		void	Open(string id, string url);
		void	Close(string id);
	}

	public interface IWalletService
	{
		void Balance(Action<Balance> onSuccess, Action<Error> onError);
		void Deposit(string itemId, Action<CurrencyInfo> onSuccess, Action<Error> onError);
		/// <summary>
		/// Withdraw takes an amount, product name and order id, while Deposit takes only an item
		/// id. Both report a CurrencyInfo.
		/// </summary>
		void Withdraw(int amount, string productName, string orderId, Action<CurrencyInfo> onSuccess, Action<Error> onError);
	}

	public interface IFriendService
	{
		void Add(string friendId, Action<Friend> onSuccess, Action<Error> onError);
		void Get(string friendId, Action<Friend> onSuccess, Action<Error> onError);
		void Remove(string friendId, Action<Delete> onSuccess, Action<Error> onError);
		/// <summary>
		/// Pages with limit and offset, so limit 20 with offset 40 asks for the third page of
		/// twenty. The filter string narrows the results.
		/// </summary>
		void GetList(string guid, int limit, int offset, string filter, Action<ModelList<Friend>> onSuccess, Action<Error> onError);
	}

	public interface IPurchaseService
	{
		void GetProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError);
		void GetAllProductList(Action<ModelList<Product>> onSuccess, Action<Error> onError);
		void Create(string productId, Action<CurrencyInfo> onSuccess, Action<Error> onError);
		void ResumePendingList();
	}

	public interface IAdminService
	{
		void DeleteUser(Action onSuccess, Action<Error> onError);
	}

	public interface IRmsService
	{
		void JoinTo(string channel, Action<RmsResult> onSuccess, Action<Error> onError);
		void LeaveFrom(string channel, Action<RmsResult> onSuccess, Action<Error> onError);
		/// <summary>
		/// Registration is reported through onSuccess and onError. callback is a separate channel
		/// that receives a Hashtable.
		/// </summary>
		void RegisterEvent(string channel, string eventName, Action<RmsResult> onSuccess, Action<Error> onError, Action<System.Collections.Hashtable> callback);
	}

	public interface ICommunityService
	{
		void Open(Action<Model> onSuccess, Action<Error> onError);
		void Close();
	}

	/// <summary>
	/// Bit values meant to be combined with |, so Alert | Sound is 1 + 4 = 5. The enum has no
	/// [Flags] attribute, so ToString of a combined value prints the number.
	/// </summary>
	public enum RemoteNotificationTypes
	{
		None = 0,
		Alert = 1 << 0,
		Badge = 1 << 1,
		Sound = 1 << 2
	}

	public interface IPushService
	{
		/// <summary>
		/// Besides the token callbacks, two handlers take a string and a Hashtable: one for a
		/// launch from a remote notification and one for a received notification.
		/// </summary>
		void Register(RemoteNotificationTypes notificationTypes,
		              Action<PushToken> onSuccess,
		              Action<Error> onError,
		              Action<string, System.Collections.Hashtable> onLaunchFromRemoteNotification,
		              Action<string, System.Collections.Hashtable>onReceiveRemoteNotification);
	}

	public interface IActionLogService
	{
		void SetUserId(string userId);
		void LogBoot();
		void LogTap(string src, string dst);
		/// <summary>
		/// Parameters are string to string, so the caller must turn numeric values into strings.
		/// </summary>
		void LogEvent(string type, System.Collections.Generic.Dictionary<string,string> parameters);
	}
}
