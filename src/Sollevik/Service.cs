using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// Hands out the SDK's services, for example Service.GetService&lt;IWalletService&gt;().
	/// The factory is picked once, at the first call: on an Android phone the Android factory;
	/// elsewhere the web factory when the web settings (sollevik-web) give a Url, else the mock factory.
	/// </summary>
	public static class Service
	{
		private static IServiceFactory factory;
		private static readonly object factoryLock = new object();

		public static T GetService<T>()
		{
			lock (factoryLock)
			{
				if (factory == null)
				{
					factory = CreateFactory();
				}
			}
			return factory.GetService<T>();
		}

		private static IServiceFactory CreateFactory()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Logger.Log("Service", "Android services");
				return new ServiceAndroidFactory();
			}

			WebConfig web = ConfigUtility.GetWeb();
			if (web != null && !string.IsNullOrEmpty(web.Url))
			{
				Logger.Log("Service", "web services at " + web.Url);
				return new ServiceWebFactory();
			}

			Logger.Log("Service", "mock services");
			return new ServiceMockFactory();
		}
	}
}
