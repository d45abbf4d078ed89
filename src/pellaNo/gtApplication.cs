/*
 * Static accessors over one application-settings asset. Every getter and setter goes through the
 * shared Instance of the gtScriptableObject base, which locates the asset by the name GetAssetName
 * returns. The settings fields are hidden from the inspector and are reached through these
 * methods.
 */
using UnityEngine;

namespace pellaNo
{
	public class gtApplication : Objects.gtScriptableObject<gtApplication>
	{
		private const string appSettingsAssetName = "AppSettings";

		[HideInInspector]	public string bundleIdString;
		[HideInInspector]	public EBuildType buildType;
		[HideInInspector]	public string appName = "AppName";
		[HideInInspector]	public string appVersion = "0.0.0";

		public enum EBuildType
		{
			Debug,
			Release,
			Distribution
		};

		/// <summary>
		/// Hands back the shared instance through an out parameter instead of a return value.
		/// </summary>
		public static void SetApplication(out gtApplication app)
		{
			app = Instance;
		}

		public static void SetAppName(string appName)
		{
			Instance.appName = appName;
		}

		public static void SetAppVersion(string appVersion)
		{
			Instance.appVersion = appVersion;
		}

		public static string GetAppName()
		{
			return Instance.appName;
		}

		public static string GetAppVersion()
		{
			return Instance.appVersion;
		}

		public static void SetBundleId(string bundleIdString)
		{
			Instance.bundleIdString = bundleIdString;
		}

		public static string GetBundleId()
		{
			return Instance.bundleIdString;
		}

		public static EBuildType GetApplicationBuildType()
		{
			return Instance.buildType;
		}

		protected override string GetAssetName()
		{
			return appSettingsAssetName;
		}
	}
}
