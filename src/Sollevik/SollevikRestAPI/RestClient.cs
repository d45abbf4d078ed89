using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using JsonFx;

namespace Sollevik.SollevikRestAPI
{
	/// <summary>
	/// Sends one request to the platform's REST API, at the base URL of the web settings (sollevik-web),
	/// and hands the JSON answer, read as T, to onSuccess; any failure goes to onError as an Error.
	/// Every request carries the app's API key (sollevik-sdk) and, when given, the session id.
	/// A GET sends its fields in the query string, the other methods as form fields.
	/// </summary>
	public class RestClient
	{
		public const string ApiKeyHeader = "x-sollevik-api-key";
		public const string SessionHeader = "x-sollevik-session-id";

		public static void Send<T>(HTTPMethods method, string path, Dictionary<string, string> fields, Session session,
		                           Action<T> onSuccess, Action<Error> onError)
		{
			WebConfig web = ConfigUtility.GetWeb();
			if (web == null || string.IsNullOrEmpty(web.Url))
			{
				if (onError != null) onError(new Error(ErrorType.ServiceNotFound, "No platform URL in sollevik-web"));
				return;
			}

			string uri = web.Url.TrimEnd('/') + path;
			if (method == HTTPMethods.Get && fields != null && fields.Count > 0)
			{
				StringBuilder query = new StringBuilder();
				foreach (var field in fields)
				{
					query.Append(query.Length == 0 ? '?' : '&');
					query.Append(Uri.EscapeDataString(field.Key));
					query.Append('=');
					query.Append(Uri.EscapeDataString(field.Value ?? string.Empty));
				}
				uri += query.ToString();
			}

			HTTPRequest request = new HTTPRequest(new Uri(uri));
			request.MethodType = method;

			SdkConfig sdk = ConfigUtility.GetSdk();
			if (sdk != null && !string.IsNullOrEmpty(sdk.ApiKey))
			{
				request.SetHeader(ApiKeyHeader, sdk.ApiKey);
			}
			if (session != null && !string.IsNullOrEmpty(session.SessionId))
			{
				request.SetHeader(SessionHeader, session.SessionId);
			}
			if (method != HTTPMethods.Get && fields != null)
			{
				foreach (var field in fields)
				{
					request.AddField(field.Key, field.Value ?? string.Empty);
				}
			}

			request.Callback = (originalRequest, response) =>
			{
				Answer(originalRequest, response, onSuccess, onError);
			};

			Logger.Log("Request", method.ToString().ToUpper() + " " + path);
			request.Send();
		}

		private static void Answer<T>(HTTPRequest request, HTTPResponse response, Action<T> onSuccess, Action<Error> onError)
		{
			if (request.State != HTTPRequestStates.Finished || response == null)
			{
				string reason = request.Exception != null ? request.Exception.Message : request.State.ToString();
				if (onError != null) onError(new Error((int)HttpStatusCode.ConnectionFailed, reason));
				return;
			}

			string body = response.DataAsText;
			if (!response.IsSuccess)
			{
				if (onError != null) onError(ReadError(response.StatusCode, response.Message, body));
				return;
			}

			T model = default(T);
			if (!string.IsNullOrEmpty(body) && body.Trim().Length > 0)
			{
				try
				{
					model = JsonReader.Deserialize<T>(body);
				}
				catch (Exception e)
				{
					// Not JSON (JsonDeserializationException), or JSON not in the model's shape.
					if (onError != null) onError(new Error(e));
					return;
				}
			}
			if (onSuccess != null) onSuccess(model);
		}

		/// <summary>
		/// The platform answers a failure with an Error as JSON; without one, the HTTP status stands for it.
		/// </summary>
		private static Error ReadError(int statusCode, string statusMessage, string body)
		{
			if (!string.IsNullOrEmpty(body))
			{
				try
				{
					Error error = JsonReader.Deserialize<Error>(body);
					if (error != null && error.Code != 0)
					{
						if (error.Payload == null)
						{
							error.Payload = new Dictionary<string, object>();
						}
						return error;
					}
				}
				catch (Exception)
				{
					// No Error in the body: the HTTP status stands for it.
				}
			}
			return new Error(statusCode, statusMessage);
		}
	}
}
