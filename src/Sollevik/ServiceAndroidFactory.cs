/*
 * Provides lazily created, cached service objects for Android, keyed by the requested interface
 * type. GetService<T> returns the stored instance when T was requested before. Otherwise it walks
 * an if/else chain to pick the Android implementation, stores it and returns it, so each interface
 * maps to one shared instance per factory. For an interface T matched by no branch, null is stored
 * and returned, and later calls return that cached null.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Serviceクラスを作成するファクトリクラス
	/// </summary>
	public class ServiceAndroidFactory : IServiceFactory
	{
		/// <summary>
		/// 生成済みのインスタンスを保持する管理用のリスト 
		/// </summary>
		private Dictionary<Type,object> services;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ServiceAndroidFactory()
		{
			// The cache starts empty, and in this class entries are only added, never removed.
			services = new Dictionary<Type, object>();
		}
		
		/// <summary>
		/// サービスインスタンスを返す
		/// 生成済みのインスタンスがあった場合、そのインスタンスを返す。
		/// 存在しない場合はインスタンスを生成して返す。
		/// </summary>
		/// <typeparam name="T">基本的にはIServiceクラス</typeparam>
		/// <returns>Tで指定された規定のクラスを継承しているインスタンスが返る</returns>
		public T GetService<T>()
		{
			Type TypeKey = typeof(T);
			object service = null;
			
			// Lookup is by exact type, so asking for a concrete class instead of its interface
			// matches no branch below.
			if (services.ContainsKey (TypeKey)) {
				service = services[TypeKey];
				return (T)service;
			}
			
			// The branches compare against distinct types, so their order does not change which
			// implementation is chosen.
			if(TypeKey == typeof(IPlatform))
			{
				service = new PlatformAndroid (); 
			}
			else if(TypeKey == typeof(IAuthorizationService))
			{
				service = new AuthorizationAndroidService();
			}
			else if(TypeKey == typeof(IFriendService))
			{
				service = new FriendAndroidService();
			}
			else if(TypeKey == typeof(IPurchaseService))
			{
				service = new PurchaseAndroidService(); 
			}
			else if(TypeKey == typeof(IPushService))
			{
				service = new PushAndroidService();
			}
			else if(TypeKey == typeof(ISnsService))
			{
				service = new SnsAndroidService(); 
			}
			else if(TypeKey == typeof(IUserService))
			{
				service = new UserAndroidService(); 
			}
			else if(TypeKey == typeof(IWalletService))
			{
				service = new WalletAndroidService(); 
			}
			else if(TypeKey == typeof(IWebViewService))
			{
				service = new WebViewAndroidService(); 
			}
			else if(TypeKey == typeof(ICommunityService))
			{
				service = new CommunityAndroidService();
			}
			else if (TypeKey == typeof(IRmsService))
			{
				service = new RmsAndroidService();
			}
			else if (TypeKey == typeof(IAppProfilesService))
			{
				service = new AppProfilesAndroidService();
			}
			else if (TypeKey == typeof(IAdminService))
			{
				service = new AdminAndroidService();
			}
			else if (TypeKey == typeof(ITermsService))
			{
				service = new TermsAndroidService();
			}
			else if (TypeKey == typeof(IInheritCodeService))
			{
				service = new InheritCodeAndroidService();
			}
			else if (TypeKey == typeof(IActionLogService))
			{
				service = new ActionLogAndroidService();
			}
			else if (TypeKey == typeof(IAgeVerificationService))
			{
				service = new AgeVerificationAndroidService();
			}
			else if (TypeKey == typeof(IAgreementService))
			{
				service = new AgreementAndroidService();
			}
			
			// The key is known to be absent here, so Add does not meet a duplicate.
			services.Add (typeof(T), service);
			
			return (T)service;
		}
	}
}
