// Stands in for the AsatPlugin ad-attribution SDK wrapper (global AsatPlugin): attribution is a service that is
// not rebuilt, so nothing is sent; it keeps its settings and each tracked call as a line in Tracked.
using System.Collections.Generic;
using System.Globalization;

public static class AsatPlugin
{
	public static string iOSAccessCode;

	public static bool iOSiAd;

	public static bool sandbox;

	/// <summary>The calls made so far, oldest first, e.g. "Track" or "Event mira002 1".</summary>
	public static readonly List<string> Tracked = new List<string>();

	public static void Track()
	{
		Add("Track");
	}

	public static void Event(string eventName, int count)
	{
		Add("Event " + eventName + " " + count);
	}

	public static void EventWithPrice(string eventName, string currency, double price, int count)
	{
		Add("EventWithPrice " + eventName + " " + currency + " " + price.ToString(CultureInfo.InvariantCulture) + " " + count);
	}

	private static void Add(string call)
	{
		lock (Tracked)
		{
			Tracked.Add(call);
		}
	}
}
