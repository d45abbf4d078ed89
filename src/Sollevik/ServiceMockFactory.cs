/*
 * Provides lazily created, cached mock service objects, keyed by the requested interface type.
 * GetService<T> returns the stored instance when T was requested before. Otherwise it picks the
 * mock implementation through an if/else chain covering the same eighteen interfaces as the
 * Android factory, stores it and returns it. An interface matched by no branch has null cached for
 * it, and that null is returned on every call.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Serviceクラスを作成するファクトリクラス
	/// </summary>
	public class ServiceMockFactory : IServiceFactory
	{
		/// <summary>
		/// 生成済みのインスタンスを保持する管理用のリスト 
		/// </summary>
		private Dictionary<Type,object> services;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ServiceMockFactory()
		{
			// The cache starts empty and grows by one entry per distinct type requested.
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
			
			// Returning early means each mock is constructed at most once per factory, so any
			// state it keeps persists across calls.
			if (services.ContainsKey (TypeKey)) {
				service = services[TypeKey];
				return (T)service;
			}
			
			if(TypeKey == typeof(IPlatform))
			{
				service = new PlatformMock (); 
			}
			else if(TypeKey == typeof(IAuthorizationService))
			{
				service = new AuthorizationMockService();
			}
			else if(TypeKey == typeof(IFriendService))
			{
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
				service = new WalletMockService(); 
			}
			else if(TypeKey == typeof(IWebViewService))
			{
				service = new WebViewMockService(); 
			}
			else if(TypeKey == typeof(IAdminService))
			{
				service = new AdminMockService(); 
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
			
			// Storing even a null result means an unknown type is not looked up again through the
			// chain.
			services.Add (typeof(T), service);
			
			return (T)service;
		}
	}
}
