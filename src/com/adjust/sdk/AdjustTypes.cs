/*
 * Environment and log-level enums, and the interface an Adjust bridge implements. Log levels start
 * at 1 and run from Verbose up to Assert.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox = 0,
		Production
	}
	
	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert
	}
	
	public interface IAdjust
	{
		bool isEnabled();
		void onPause();
		void onResume();
		void setEnabled(bool enabled);
		void setOfflineMode(bool enabled);
		void start(AdjustConfig adjustConfig);
		void trackEvent(AdjustEvent adjustEvent);
	}
}
