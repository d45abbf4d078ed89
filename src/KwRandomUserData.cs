using System.Collections.Generic;

/// <summary>
/// Another player met at random in town, as KwUserDataService.GetRandomUser reads it; avatar is
/// slot name to item id.
/// </summary>
public class KwRandomUserData
{
	public int uid;

	public string name;

	public int rank;

	public string greetingText;

	public Dictionary<string, object> avatar;
}
