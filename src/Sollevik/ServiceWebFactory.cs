/*
 * Supplies lazily created, cached services for the web build, keyed by the requested interface
 * type. IPlatform, IAuthorizationService, IWalletService and IAdminService get web
 * implementations, while the other fourteen interfaces in the chain are served by mock services.
 * GetService<T> returns the cached object on repeat requests and otherwise creates, stores and
 * returns one. An unmatched interface caches and returns null.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Serviceクラスを作成するファクトリクラス
	/// </summary>
	public class ServiceWebFactory : IServiceFactory
	{
		/// <summary>
		/// 生成済みのインスタンスを保持する管理用のリスト 
		/// </summary>
		private Dictionary<Type,object> services;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ServiceWebFactory()
		{
			// The cache starts empty and holds one object per distinct requested type.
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
			
			if (services.ContainsKey (TypeKey)) {
				service = services[TypeKey];
				return (T)service;
			}
			
			if(TypeKey == typeof(IPlatform))
			{
				service = new PlatformWeb (); 
			}
			else if(TypeKey == typeof(IAuthorizationService))
			{
				service = new AuthorizationWebService();
			}
			else if(TypeKey == typeof(IFriendService))
			{
				// From here on, only the wallet and admin branches return web implementations;
				// every other branch returns a mock.
				service = new FriendMockService();
			}
			else if(TypeKey == typeof(IPurchaseService))
			{
				service = new PurchaseMockService(); 
			}
			else if(TypeKey == typeof(IPushService))
			{
				service = new PushMockService();
			}
			else if(TypeKey == typeof(ISnsService))
			{
				service = new SnsMockService(); 
			}
			else if(TypeKey == typeof(IUserService))
			{
				service = new UserMockService(); 
			}
			else if(TypeKey == typeof(IWalletService))
			{
				service = new WalletWebService(); 
			}
			else if(TypeKey == typeof(IWebViewService))
			{
				service = new WebViewMockService(); 
			}
			else if(TypeKey == typeof(IAdminService))
			{
				service = new AdminWebService(); 
			}
			else if(TypeKey == typeof(ITermsService))
			{
				service = new TermsMockService(); 
			}
			else if(TypeKey == typeof(IInheritCodeService))
			{
				service = new InheritCodeMockService();
			}
			else if(TypeKey == typeof(IAgeVerificationService))
			{
				service = new AgeVerificationMockService(); 
			}
			else if(TypeKey == typeof(IAppProfilesService))
			{
				service = new AppProfilesMockService(); 
			}
			else if(TypeKey == typeof(IAgreementService))
			{
				service = new AgreementMockService(); 
			}
			else if(TypeKey == typeof(IActionLogService))
			{
				service = new ActionLogMockService();
			}
			else if(TypeKey == typeof(ICommunityService))
			{
				service = new CommunityMockService();
			}
			else if(TypeKey == typeof(IRmsService))
			{
				service = new RmsMockService();
			}
			
			// Storing even a null result means an unmatched type is not looked up again through
			// the chain.
			services.Add (typeof(T), service);
			
			return (T)service;
		}
	}
}
