using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;

/// <summary>
/// The player's own data on the game server beyond the avatar: the greeting text, players met at
/// random, and following another player.
/// </summary>
public class KwUserDataService : ServiceBase
{
	protected static KwUserDataService sharedInstance;

	public KwUserDataService() : base()
	{
	}

	/// <summary>
	/// Calling this again keeps the existing instance. GetInstance returns null until it has run.
	/// </summary>
	public static new void Initialize()
	{
		if (sharedInstance == null)
		{
			sharedInstance = new KwUserDataService();
		}
	}

	public static KwUserDataService GetInstance()
	{
		return sharedInstance;
	}

	/// <summary>
	/// GET account/greeting: the content holds "greeting".
	/// </summary>
	public void GetGreetingMessage(Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Get;
		request.Category = "account";
		request.Action = "greeting";
		KwGameManager.BeginCoroutine(request.SendRequest(onSuccess, onError, onException));
	}

	/// <summary>
	/// PUT account/greeting with "greeting": the content holds the greeting as saved.
	/// </summary>
	public void ChangeGreetingMessage(string greeting, Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Put;
		request.Category = "account";
		request.Action = "greeting";
		request.Query["greeting"] = greeting;
		KwGameManager.BeginCoroutine(request.SendRequest(onSuccess, onError, onException));
	}

	/// <summary>
	/// GET account/random: other players to meet, an array of objects with "uid", "name", "rank",
	/// "greeting" and "avatar" (slot name to item id). An empty array means nobody is about.
	/// </summary>
	public void GetRandomUser(Action<List<KwRandomUserData>> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Get;
		request.Category = "account";
		request.Action = "random";
		KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse response) =>
		{
			List<KwRandomUserData> users = new List<KwRandomUserData>();
			if (response.Content != null)
			{
				foreach (object entry in (IEnumerable)response.Content)
				{
					Dictionary<string, object> item = (Dictionary<string, object>)entry;
					KwRandomUserData user = new KwRandomUserData();
					user.uid = Convert.ToInt32(item["uid"]);
					user.name = Convert.ToString(item["name"]);
					user.rank = Convert.ToInt32(item["rank"]);
					user.greetingText = Convert.ToString(item["greeting"]);
					user.avatar = item["avatar"] as Dictionary<string, object>;
					users.Add(user);
				}
			}
			if (onSuccess != null)
			{
				onSuccess(users);
			}
		}, onError, onException));
	}

	/// <summary>
	/// POST bleeper/followings/&lt;uid&gt;: follows the player, as KwSystemManager.SetFollowingUser
	/// does. Error 5001 means the player follows the most allowed, 5002 that the other has the most
	/// followers allowed.
	/// </summary>
	public void BecomeFrinend(Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException, string uid)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Post;
		request.Category = "bleeper";
		request.Action = "followings";
		request.Parameters.Add(uid);
		KwGameManager.BeginCoroutine(request.SendRequest(onSuccess, onError, onException));
	}
}
