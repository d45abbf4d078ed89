using System;
using System.Collections.Generic;

using BestHTTP;

/// <summary>
/// What KwServerRequest hands its callbacks: one answer of the game server, read from the BestHTTP
/// response. The body is a JSON object:
/// { "content": ..., "session_id": "...", "master_version": 12, "timestamp": 1400000000,
///   "error_code": 3000, "reason": "...", "verbose_reason": "..." }
/// Content is the "content" value as JsonFx reads it: objects are Dictionary&lt;string, object&gt;
/// and arrays are typed arrays (Dictionary&lt;string, object&gt;[] when every entry is an object).
/// Any HTTP status outside 2xx is an error; 403 with code 3000 means the player is not registered
/// and code 9999 means the app needs an update.
/// </summary>
public class KwServerResponse
{
	public object Content;

	public bool IsError;

	public int HttpCode;

	public string HttpMessage;

	public int ErrorCode;

	public string Reason;

	public string VerboseReason;

	public int MasterVersion;

	public string SessionId;

	public uint UnixTimestamp;

	/// <summary>
	/// A body that is not JSON throws here; KwServerRequest reports that as an exception.
	/// </summary>
	public KwServerResponse(HTTPResponse response)
	{
		HttpCode = response.StatusCode;
		HttpMessage = response.Message;
		IsError = !response.IsSuccess;

		// A response without session_id keeps the session the client already has.
		SessionId = KwServerRequest.AppSessionId;

		string body = response.DataAsText;
		if (string.IsNullOrEmpty(body))
		{
			return;
		}

		Dictionary<string, object> data = JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(body);
		if (data == null)
		{
			return;
		}

		if (data.ContainsKey("content"))
		{
			Content = data["content"];
		}
		if (data.ContainsKey("session_id") && data["session_id"] != null)
		{
			SessionId = Convert.ToString(data["session_id"]);
		}
		if (data.ContainsKey("master_version"))
		{
			MasterVersion = Convert.ToInt32(data["master_version"]);
		}
		if (data.ContainsKey("timestamp"))
		{
			UnixTimestamp = Convert.ToUInt32(data["timestamp"]);
		}
		if (data.ContainsKey("error_code"))
		{
			ErrorCode = Convert.ToInt32(data["error_code"]);
		}
		if (data.ContainsKey("reason"))
		{
			Reason = Convert.ToString(data["reason"]);
		}
		if (data.ContainsKey("verbose_reason"))
		{
			VerboseReason = Convert.ToString(data["verbose_reason"]);
		}
	}
}
