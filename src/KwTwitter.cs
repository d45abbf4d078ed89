using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Tweets for the player with the Twitter tokens the SNS service gives (AccessToken,
/// AccessTokenSecret), signed with OAuth 1.0a (HMAC-SHA1). With a screenshot the tweet carries it
/// as an image.
/// The API address and the app's consumer key and secret are a setting, the text asset
/// "twitter-api" in Resources: {"api_url": "...", "consumer_key": "...", "consumer_secret": "..."}.
/// Without the setting the calls go to the game server's address (KwServerRequest.ServerUrl) under
/// "twitter/1.1/".
/// </summary>
public class KwTwitter
{
	/// <summary>
	/// The characters an image link takes in a tweet until RefreshShotenUrlLength has asked Twitter.
	/// </summary>
	private const int DEFAULT_URL_SHORTEN_LENGTH = 23;

	private static int urlShortenLength = DEFAULT_URL_SHORTEN_LENGTH;

	public string AccessToken;

	public string AccessTokenSecret;

	public string TweetMessage;

	public Texture2D TweetScreenshot;

	private string apiUrl;

	private string consumerKey = string.Empty;

	private string consumerSecret = string.Empty;

	public KwTwitter()
	{
		apiUrl = KwServerRequest.ServerUrl.TrimEnd('/') + "/twitter/1.1/";
		TextAsset setting = Resources.Load<TextAsset>("twitter-api");
		if (setting != null)
		{
			Dictionary<string, object> values = Json.Deserialize(setting.text) as Dictionary<string, object>;
			if (values != null)
			{
				if (values.ContainsKey("api_url"))
				{
					apiUrl = Convert.ToString(values["api_url"]);
				}
				if (values.ContainsKey("consumer_key"))
				{
					consumerKey = Convert.ToString(values["consumer_key"]);
				}
				if (values.ContainsKey("consumer_secret"))
				{
					consumerSecret = Convert.ToString(values["consumer_secret"]);
				}
			}
		}
		if (!apiUrl.EndsWith("/"))
		{
			apiUrl += "/";
		}
	}

	public static int GetUrlShortenLength()
	{
		return urlShortenLength;
	}

	/// <summary>
	/// GET help/configuration.json: keeps "short_url_length_https", the length Twitter counts for
	/// a link. A failed call keeps the length known so far.
	/// </summary>
	public void RefreshShotenUrlLength()
	{
		string url = apiUrl + "help/configuration.json";
		HTTPRequest request = new HTTPRequest(new Uri(url));
		request.MethodType = HTTPMethods.Get;
		request.SetHeader("Authorization", GetAuthorizationHeader("GET", url, new Dictionary<string, string>()));
		request.Callback = (originalRequest, response) =>
		{
			if (response == null || !response.IsSuccess)
			{
				return;
			}
			Dictionary<string, object> configuration = Json.Deserialize(response.DataAsText) as Dictionary<string, object>;
			if (configuration != null && configuration.ContainsKey("short_url_length_https"))
			{
				urlShortenLength = Convert.ToInt32(configuration["short_url_length_https"]);
			}
		};
		request.Send();
	}

	/// <summary>
	/// POST statuses/update.json with "status", or with a screenshot POST
	/// statuses/update_with_media.json with "status" and the JPEG as "media[]". onComplete gets
	/// Twitter's answer.
	/// </summary>
	public void Tweet(OnRequestFinishedDelegate onComplete)
	{
		string url;
		Dictionary<string, string> signedFields = new Dictionary<string, string>();
		if (TweetScreenshot != null)
		{
			// A multipart body is not part of the signature.
			url = apiUrl + "statuses/update_with_media.json";
		}
		else
		{
			url = apiUrl + "statuses/update.json";
			signedFields["status"] = TweetMessage;
		}

		HTTPRequest request = new HTTPRequest(new Uri(url));
		request.MethodType = HTTPMethods.Post;
		request.SetHeader("Authorization", GetAuthorizationHeader("POST", url, signedFields));
		request.AddField("status", TweetMessage);
		if (TweetScreenshot != null)
		{
			request.AddBinaryData("media[]", TweetScreenshot.EncodeToJPG(), "screenshot.jpg", "image/jpeg");
		}
		request.Callback = onComplete;
		request.Send();
	}

	/// <summary>
	/// The OAuth 1.0a header: the oauth values and their signature over the method, the address
	/// and every signed value, sorted and percent-encoded.
	/// </summary>
	private string GetAuthorizationHeader(string method, string url, Dictionary<string, string> fields)
	{
		SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal);
		oauth["oauth_consumer_key"] = consumerKey;
		oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
		oauth["oauth_signature_method"] = "HMAC-SHA1";
		oauth["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		oauth["oauth_token"] = AccessToken;
		oauth["oauth_version"] = "1.0";

		SortedDictionary<string, string> signed = new SortedDictionary<string, string>(StringComparer.Ordinal);
		foreach (KeyValuePair<string, string> pair in oauth)
		{
			signed[Escape(pair.Key)] = Escape(pair.Value);
		}
		foreach (KeyValuePair<string, string> pair in fields)
		{
			signed[Escape(pair.Key)] = Escape(pair.Value);
		}
		StringBuilder parameters = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in signed)
		{
			if (parameters.Length > 0)
			{
				parameters.Append('&');
			}
			parameters.Append(pair.Key).Append('=').Append(pair.Value);
		}

		string baseString = method + "&" + Escape(url) + "&" + Escape(parameters.ToString());
		string key = Escape(consumerSecret) + "&" + Escape(AccessTokenSecret);
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
		{
			oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
		}

		StringBuilder header = new StringBuilder("OAuth ");
		bool first = true;
		foreach (KeyValuePair<string, string> pair in oauth)
		{
			if (!first)
			{
				header.Append(", ");
			}
			header.Append(Escape(pair.Key)).Append("=\"").Append(Escape(pair.Value)).Append('"');
			first = false;
		}
		return header.ToString();
	}

	/// <summary>
	/// RFC 3986 percent-encoding, as OAuth requires; null counts as empty.
	/// </summary>
	private static string Escape(string value)
	{
		return Uri.EscapeDataString(value ?? string.Empty);
	}
}
