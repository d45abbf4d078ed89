using System.Collections.Generic;

/// <summary>
/// Master-data record of a timed feature: an event or a gacha ("feature" in master/all). From/To
/// bound the time it is shown, Session_From/Session_To the time it is running; all are Unix
/// seconds. Params holds the type's own settings.
/// </summary>
public class KwFeatureData
{
	public int Id;

	public string Title;

	public string Key;

	public string Type;

	public uint From;

	public uint To;

	public uint Session_From;

	public uint Session_To;

	public Dictionary<string, object> Params;

	/// <summary>
	/// True while the server time lies within the running time, both ends included.
	/// </summary>
	public bool IsDuringStartedEventTime()
	{
		uint now = KwServerRequest.GetServerTimeStamp();
		return now >= Session_From && now <= Session_To;
	}
}
