using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using pellaNo.Manager;
using pellaNo.Objects;

namespace pellaNo.Web
{
	/// <summary>
	/// One HTTP request, carried by its own GameObject. Init starts the address with the network
	/// manager's server for this build (debug or live); SetUrl replaces it and AppendUrl adds a
	/// path. Send runs the request in the background and calls CallOnComplete with the response in
	/// a later frame, on the game loop. A request key, when given, keeps a second request with the
	/// same key from being sent while the first is still running.
	/// </summary>
	public class gtRequest : MonoBehaviour
	{
		public enum RequestMethod
		{
			Get,
			Post
		}

		public delegate void CompleteCallback(gtResponse response);

		private static readonly HttpClient httpClient = new HttpClient();
		private static readonly HashSet<string> pendingKeys = new HashSet<string>();

		public CompleteCallback CallOnComplete;
		public RequestMethod Method = RequestMethod.Get;
		public string BodyData = string.Empty;

		private string url = string.Empty;
		private float timeoutSeconds;
		private bool destroyOnComplete;
		private bool logTraffic;

		public static gtRequest GetRequestGameObject(string objectName)
		{
			GameObject requestObject = new GameObject(objectName, typeof(gtRequest));
			return requestObject.GetComponent<gtRequest>();
		}

		/// <summary>
		/// timeout is in seconds, 0 or less for none. destroyOnComplete removes the request's
		/// object after the callback; logTraffic logs the request and its response.
		/// </summary>
		public void Init(float timeout, bool destroyOnComplete, bool logTraffic)
		{
			timeoutSeconds = timeout;
			this.destroyOnComplete = destroyOnComplete;
			this.logTraffic = logTraffic;

			url = string.Empty;
			if (gtStaticComponent<gtNetworkManager>.Exists())
			{
				gtNetworkManager networkManager = gtStaticComponent<gtNetworkManager>.Instance;
				gtNetworkManager.ServerInfo server = Debug.isDebugBuild ? networkManager.debugServer : networkManager.liveServer;
				if (server != null && server.hostServer != null)
				{
					url = server.hostServer;
				}
			}
		}

		public void SetUrl(string newUrl)
		{
			url = newUrl ?? string.Empty;
		}

		public void AppendUrl(string path)
		{
			url += path;
		}

		public void Send(string requestKey)
		{
			if (!string.IsNullOrEmpty(requestKey))
			{
				lock (pendingKeys)
				{
					if (pendingKeys.Contains(requestKey))
					{
						gtLogger.LogWarning("web", "Request {0} is still running, not sent again", requestKey);
						return;
					}
					pendingKeys.Add(requestKey);
				}
			}

			StartCoroutine(SendRoutine(requestKey));
		}

		private IEnumerator SendRoutine(string requestKey)
		{
			if (logTraffic)
			{
				gtLogger.Log("web", "{0} {1}", Method, url);
			}

			Task<gtResponse> task = Task.Run(() => Execute(Method, url, BodyData, timeoutSeconds));
			while (!task.IsCompleted)
			{
				yield return null;
			}

			gtResponse response = task.Result;

			if (!string.IsNullOrEmpty(requestKey))
			{
				lock (pendingKeys)
				{
					pendingKeys.Remove(requestKey);
				}
			}

			if (logTraffic)
			{
				gtLogger.Log("web", "{0} {1} -> {2} {3}", Method, url, response.StatusCode, response.GetStatusString());
			}

			if (CallOnComplete != null)
			{
				CallOnComplete(response);
			}

			if (destroyOnComplete)
			{
				Destroy(gameObject);
			}
		}

		private static gtResponse Execute(RequestMethod method, string requestUrl, string body, float timeout)
		{
			CancellationTokenSource cancel = timeout > 0.0f ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(method == RequestMethod.Post ? HttpMethod.Post : HttpMethod.Get, requestUrl);
				if (method == RequestMethod.Post)
				{
					message.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json");
				}

				HttpResponseMessage answer = httpClient.SendAsync(message, cancel.Token).GetAwaiter().GetResult();
				string text = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();

				List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
				foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
				{
					headers.Add(new KeyValuePair<string, string>(header.Key, string.Join(", ", header.Value)));
				}
				foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Content.Headers)
				{
					headers.Add(new KeyValuePair<string, string>(header.Key, string.Join(", ", header.Value)));
				}

				return new gtResponse((int)answer.StatusCode, answer.ReasonPhrase, text, headers);
			}
			catch (Exception e)
			{
				return new gtResponse(0, e.Message, string.Empty, null);
			}
			finally
			{
				cancel.Dispose();
			}
		}
	}
}
