/*
 * Builds one call to the game API server and sends it through BestHTTP, using a device session
 * from the Sollevik platform. The platform, the session, the app session id and the last server
 * timestamp are static, so every instance shares them. A new instance takes its starting state
 * from that shared data. InitConnection and then Authorize move it to Ready. SendRequest runs as a
 * coroutine: it builds the URL and headers, yields each frame while the request is in flight, then
 * sends failures to onException, server errors to onError and the rest to onSuccess.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using TimeSync;

using UnityEngine;

using BestHTTP;

using Sollevik;
using Sollevik.Api;

//-----------------------------------------------------------------------------
using pellaNo.Utilities;
//-----------------------------------------------------------------------------

public class KwServerRequest
{
	/// <summary>
	/// Shared by all instances; the constructor reads these to pick the starting state, so a
	/// session stored by one request makes later requests start Ready.
	/// </summary>
	protected static IPlatform	_sollevikPlatform;
	protected static Session	_sollevikSession;
	protected static User		_sollevikUser;
	public enum Language
	{
		ja,
	}
	
	[Obsolete("BestHTTP.HTTPMethods に移行するよ", false)]
	public enum HttpMethod
	{
		GET,
		/// <summary>
		/// Explicit value shifts the rest: GET is 0, POST 2, PUT 3, DELETE 4.
		/// </summary>
		POST = 2,
		PUT,
		DELETE,
	}
	public BestHTTP.HTTPMethods Method	= HTTPMethods.Get;
	
	/// <summary>
	/// Order matters: Authorize and SendRequest compare with "&lt;", so Ready, Requesting and
	/// Responsed all count as usable for a new send.
	/// </summary>
	public enum Status
	{
		Initial,
		BeforeAuthorizing,
		Authorizing,
		Ready,
		Requesting,
		Responsed,
	}
	private const int TIMEOUT = 35000;
	private const int CONNECTION_TIMEOUT = 5000;
	/// <summary>
	/// 35000 ms, so a whole request may run 35 seconds before BestHTTP reports TimedOut.
	/// </summary>
	private TimeSpan _Timeout = TimeSpan.FromMilliseconds(TIMEOUT);
	private TimeSpan _ConnectionTimeout = TimeSpan.FromMilliseconds(TIMEOUT);
	public Language Lang = Language.ja;

//	Access State only from the main thread.
	private volatile Status _State;
	
	protected string _Controller;
	protected string _Action;
	private List<string> _Params;
	private Dictionary<string, string> _Query;
	
	private static string _userAgent;	// UserAgentを最初の1回だけ作り、使い回す。
	public byte[] _uploadFileData;
	
	public static string ServerUrl
	{
		get
		{
			// Read on every access, so the environment variable overrides the built-in default
			// whenever it is set.
			return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://api.game-server.example/";
		}
	}

	public static string ImageServerUrl
	{
		get
		{
			return Environment.GetEnvironmentVariable("GAME_IMAGE_SERVER_URL") ?? "http://assets.image-server.example/assets";
		}
	}

	public static string UserAgent
	{
		get
		{
			if (_userAgent == null)
			{
				// Gives a string shaped like "sollevikHTTP-<app>/<version> (<model>,<os>)".
				_userAgent = "sollevikHTTP-" + gtHelpers.GetAppName() + "/" + gtHelpers.GetAppVersion() + " (" + SystemInfo.deviceModel + "," + SystemInfo.operatingSystem + ")";
			}
			return _userAgent;
		}
	}
	
	public static string APIVersion = "1_5_1";
	
	/// <summary>
	/// Stays empty until a successful response supplies a SessionId; it is sent on every request as
	/// a header.
	/// </summary>
	private static string _appSessionId = string.Empty;
	public static string AppSessionId
	{
		get
		{
			return _appSessionId;
		}
	}

	public static uint _lastServerTimeStamp = 0;
	public static float _lastServerTimeStampUpdatedRealStartupTime;

	/// <summary>
	/// Pairs the server time with the local real-time clock so GetServerTimeStamp can extrapolate
	/// between responses.
	/// </summary>
	public static void SetNewServerTimeStamp(uint timeStamp)
	{
		_lastServerTimeStamp = timeStamp;
		_lastServerTimeStampUpdatedRealStartupTime = Time.realtimeSinceStartup;
	}

	public static uint GetServerTimeStamp()
	{
		// Zero means no response has set it yet, so the local clock is used instead.
		if(_lastServerTimeStamp == 0)
		{
			return gtHelpers.SecondsSince1970();
		}

		// Example: timestamp 1000 stored at realtime 5.0; at realtime 12.7 this returns 1000 + 7 =
		// 1007, since the cast drops the fraction.
		return _lastServerTimeStamp + (uint)(Time.realtimeSinceStartup - _lastServerTimeStampUpdatedRealStartupTime);
	}

	public Status State
	{
		get
		{
			return _State;
		}
	}

	public string Category
	{
		get
		{
			return _Controller;
		}
		set
		{
			_Controller = value;
		}
	}

	public string Action
	{
		get
		{
			return _Action;
		}
		set
		{
			_Action = value;
		}
	}

	public ICollection<string> Parameters
	{
		get
		{
			// Created lazily; Clear and SendRequest test the field itself, so an untouched
			// collection costs nothing.
			if (_Params == null)
			{
				_Params = new List<string>(3);
			}
			return _Params;
		}
	}

	public IDictionary<string, string> Query
	{
		get
		{
			if (_Query == null)
			{
				_Query = new Dictionary<string, string>();
			}
			return _Query;
		}
	}
	
	protected HTTPResponse _Response;
	protected KwServerResponse _ResponseData;

	public HTTPResponse Response
	{
		get
		{
			return _Response;
		}
	}

	public KwServerResponse ResponseData
	{
		get
		{
			return _ResponseData;
		}
	}

	public KwServerRequest()
	{
		if (_sollevikPlatform == null)
		{
			_State = Status.Initial;
		}
		else if(_sollevikSession == null)
		{
			_State = Status.BeforeAuthorizing;
		}
		else
		{
			_State = Status.Ready;
		}
	}

	public void InitConnection()
	{
		lock (this)
		{
			// Once any instance has set the shared platform, later calls only advance this
			// instance's state and skip Init.
			if (_sollevikPlatform != null)
			{
				_State = Status.BeforeAuthorizing;
				return;
			}
			_sollevikPlatform = Service.GetService<IPlatform>();
			_sollevikPlatform.Init();
			_State = Status.BeforeAuthorizing;
		}
	}
	
	public void Authorize(Action<Session> onSuccess, Action onCancel, Action<Error> onError)
	{
		// Ensures the platform exists before asking for the authorization service.
		if (State < Status.BeforeAuthorizing)
		{
			InitConnection();
		}
		var service = Service.GetService<IAuthorizationService>();
		_State = Status.Authorizing;
		gtLogger.Log(Lang.ToString());
		// Lang.ToString() yields the enum name, e.g. "ja".
		service.AuthorizeWithDevice(Lang.ToString(),
			(session) =>
			{
				try
				{
					// Stored statically so later instances are constructed in Ready.
					_sollevikSession = session;
					_State = Status.Ready;

					onSuccess(session);
				}
				catch (Exception ex)
				{
					gtLogger.LogException(ex);
					throw ex;
				}
			},
			() =>
			{
				// Cancel and error both return to BeforeAuthorizing so Authorize can be called
				// again.
				_State = Status.BeforeAuthorizing;
				onCancel();
			},
			(err) =>
			{
				gtLogger.LogError(err.Code.ToString() + " " + err.Message + "\n" + err.Payload);
				_State = Status.BeforeAuthorizing;
				onError(err);
			});
	}
	
	public void Clear()
	{
		// Empty rather than null, so the Category null check in SendRequest still passes after
		// Clear.
		Category = string.Empty;	// load時初期化テスト
		Action = null;

		//バッファ確保は利用しない。
		if(_Params != null)
		{
			Parameters.Clear();
		}
		if(_Query != null)
		{
			Query.Clear();
		}
		
		_Response = null;
		_ResponseData = null;
	}
	
	[Obsolete("The callback is divided into onSuccess and onError.", false)]
	public IEnumerator SendRequest(Action<KwServerResponse> callback, Action<Exception> onException = null)
	{
		// One callback receives both success and error responses, so it must check IsError itself.
		return SendRequest(callback, callback, onException);
	}

	public IEnumerator SendRequest(Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException)
	{
		if (onSuccess == null)
			onSuccess = (r) => {};

		// With no onError, error responses reach onSuccess.
		if (onError == null)
			onError = onSuccess;
		
		if (onException == null)
			onException = (e) => {};

		// This is an iterator, so the exception surfaces on the first MoveNext, not when
		// SendRequest is called.
		if (Category == null)
		{
			throw new ArgumentNullException("KwServerRequest.Category");
		}

		if (_Query != null)
		{
			foreach (var query in _Query.Values)
			{
				if (string.IsNullOrEmpty(query))
				{
					continue;
				}
				// Any surrogate half, such as part of an emoji, stops the send before anything is
				// built; state is left unchanged.
				for (var i = 0; i < query.Length; ++i)
				{
					if (char.IsSurrogate(query, i))
					{
						onException(new KwServerException(KwServerException.Types.RequestContainsSurrogatePairs));
						yield break;
					}
				}
			}
		}

		if (State < Status.Ready)
		{
			onException(new System.InvalidOperationException("sollevik Bridge Session isn't ready"));
			yield break;
		}

		_State = Status.Requesting;

		// Example: Category "store", no Action, Parameters ["5"] gives ServerUrl +
		// "/v1_5_1/store/index/5".
		string request_uri = ServerUrl + "/v" + APIVersion + "/" + Category;
		if (!string.IsNullOrEmpty(_Action))
		{
			request_uri = request_uri + "/" + _Action;
		}
		else if (_Params != null && _Params.Count > 0)
		{
			// store/<idx>
			request_uri += "/index";
		}
		if (_Params != null)
		{
			foreach (var param in _Params)
			{
				request_uri = request_uri + "/" + WWW.EscapeURL(param);
			}
		}
		// Only GET puts the query into the URL; entries with null values are skipped.
		if (Method == HTTPMethods.Get)
		{
			if (_Query != null)
			{
				StringBuilder query = new StringBuilder();
				foreach (var kvp in _Query)
				{
					if (kvp.Value == null)
					{
						continue;
					}
					if (query.Length > 0)
					{
						query.Append('&');
					}
					query.Append(WWW.EscapeURL(kvp.Key));
					query.Append('=');
					query.Append(WWW.EscapeURL(kvp.Value));
				}
				if (query.Length > 0)
				{
					request_uri = request_uri + "?" + query.ToString();
				}
			}
		}

		HTTPRequest req = new HTTPRequest(new Uri(request_uri));
		req.MethodType = Method;
		req.ConnectTimeout = _ConnectionTimeout;
		req.Timeout = _Timeout;
		
		req.SetHeader("User-Agent", UserAgent);
		// State was at least Ready, so the static session was set by Authorize or was already
		// present at construction.
		req.SetHeader("x-sollevik-session-id", _sollevikSession.SessionId);
		req.SetHeader("x-enishapp-session-id", _appSessionId);
		req.SetHeader("x-enishapp-name", Application.productName);
		req.SetHeader("x-enishapp-version", Application.version);
		req.SetHeader("x-enishapp-deviceid", pellaNo.Utilities.gtDevice.DeviceGUID);

		// Distribution = 0, Development = 2, AppStore = 3,
		string buildTypeNum = string.Empty;
		buildTypeNum = "3";

		req.SetHeader("x-enishapp-buildtype", buildTypeNum);

		req.SetHeader("x-enishapp-language", "jp");
		req.SetHeader("x-enishapp-bundleid", Application.bundleIdentifier);
		req.SetHeader("x-enishapp-grp", pellaNo.Utilities.PermData.GetInt("ab_group").ToString());
		req.SetHeader("x-enishapp-model", SystemInfo.deviceModel);
		req.SetHeader("x-enishapp-region", pellaNo.Utilities.gtDevice.GetLanguageCode());
		req.SetHeader("x-enishapp-os", gtHelpers.GetPlatform());
		req.SetHeader("x-enishapp-android-subtype", ConfigUtility.GetSdk().Store);

		// Non-null query entries are also added as form fields for every method, including GET.
		if (_Query != null)
		{
			foreach (var kvp in _Query)
			{
				if (kvp.Value == null)
				{
					continue;
				}
				req.AddField(kvp.Key, kvp.Value);
			}
		}

		// upload file
		if(_uploadFileData != null)
		{
			req.AddBinaryData("photo", _uploadFileData, "thumb.jpg", "image/jpeg");
			// Cleared after attaching so reusing this instance does not upload the same photo
			// again.
			_uploadFileData = null;
		}
	
		// Only records the response for the Response property; the code below reads req.Response
		// directly.
		req.Callback = (originalRequest, res) =>
		{
			_Response = res;
		};

		gtLogger.Log("kawa_api", req.MethodType.ToString().ToUpper() + " " + req.Uri);

		req.Send();

		// Yields one frame at a time until BestHTTP moves the request out of Queued or Processing.
		while (req.State == HTTPRequestStates.Queued || req.State == HTTPRequestStates.Processing)
		{
			yield return null;
		}

		if (req.Exception != null)
		{
			gtLogger.LogException(req.Exception);
			Exception e;
			// Socket failures map to ServerNotFound; other exceptions pass through unchanged. Each
			// failure path below resets to Ready so the request can be sent again.
			if (req.Exception is System.Net.Sockets.SocketException)
			{
				e = new KwServerException(KwServerException.Types.ServerNotFound);
			}
			else
			{
				e = req.Exception;
			}

			onException(e);

			_State = Status.Ready;
			yield break;
		}
		if (req.State == HTTPRequestStates.TimedOut)
		{
			onException(new KwServerException(KwServerException.Types.TimedOut));

			_State = Status.Ready;
			yield break;
		}
		else if (req.State == HTTPRequestStates.ConnectionTimedOut)
		{
			onException(new KwServerException(KwServerException.Types.ConnectionTimedOut));

			_State = Status.Ready;
			yield break;
		}
		else if (req.State != HTTPRequestStates.Finished)
		{
			onException(new KwServerException(KwServerException.Types.Fatal));

			_State = Status.Ready;
			yield break;
		}

		KwServerResponse responseData;
		try
		{
			// A response that cannot be parsed goes to onException instead of onError.
			responseData = _ResponseData = new KwServerResponse(req.Response);
			
			// サーバー時刻を更新しておく。
			SetNewServerTimeStamp( _ResponseData.UnixTimestamp );
		}
		catch (Exception e)
		{
			gtLogger.LogException(e);
			onException(e);
			//レスポンスが不正なので状態をリセット
			_State = Status.Ready;
			yield break;
		}

		if (!responseData.IsError)
		{
			// Only successful responses replace the app session id.
			_appSessionId = _ResponseData.SessionId;
		}

		// Set before the callbacks run, so they see Responsed.
		_State = Status.Responsed;
		if (_ResponseData.IsError)
		{
			// HTTP 408 from the server goes to onException as RequestTimedOut, not to onError.
			if (_ResponseData.HttpCode == 408)
			{
				// Internal API Server's timeout.
				onException(new KwServerException(KwServerException.Types.RequestTimedOut));
			}
			else
			{
				onError(responseData);
			}
		}
		else
		{
			onSuccess(responseData);
		}
	}
}
