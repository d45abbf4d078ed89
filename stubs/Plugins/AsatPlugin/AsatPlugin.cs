// Stands in for the AsatPlugin ad-attribution SDK wrapper (global AsatPlugin): attribution is a service that is
// not rebuilt, so its calls send nothing; it keeps the settings it is given.
public static class AsatPlugin
{
	public static string iOSAccessCode;

	public static bool iOSiAd;

	public static bool sandbox;

	public static void Track()
	{
	}

	public static void Event(string eventName, int count)
	{
	}

	public static void EventWithPrice(string eventName, string currency, double price, int count)
	{
	}
}
