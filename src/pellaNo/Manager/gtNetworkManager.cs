using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using pellaNo.Objects;
using pellaNo.Web;

namespace pellaNo.Manager
{
	/// <summary>
	/// The game manager's network component. It holds the game servers set in the inspector (the
	/// debug one for debug builds, the live one otherwise) and the address of the web build, and
	/// asks the server which asset bundles to download.
	/// </summary>
	public class gtNetworkManager : gtStaticComponent<gtNetworkManager>
	{
		/// <summary>
		/// A game server: its host address and the path of the game's routes on it.
		/// </summary>
		[Serializable]
		public class ServerInfo
		{
			public string hostServer = string.Empty;
			public string gamePath = string.Empty;
		}

		/// <summary>
		/// The result of an update check: whether it succeeded, how many bundles are listed, the
		/// update title and message, and the "app" entry of the answer.
		/// </summary>
		public delegate void UpdateCheckCallback(bool success, int numAssets, string updateTitle, string updateMsg, object appJSONNode);

		public ServerInfo debugServer = new ServerInfo();
		public ServerInfo liveServer = new ServerInfo();
		public string webBuildServerAddress = string.Empty;

		private List<gtBundleDef> bundleDefs = new List<gtBundleDef>();

		/// <summary>
		/// Asks the game server for its bundle list (GET [gamePath]/bundles) and reports the answer
		/// to the callback. Returns false, sending nothing, when no server is set for this build.
		/// The answer is a JSON object: "bundles" (a list of {"url", "version"}), "title",
		/// "message" and "app".
		/// </summary>
		public bool CheckForUpdates(UpdateCheckCallback callback)
		{
			ServerInfo server = Debug.isDebugBuild ? debugServer : liveServer;
			if (server == null || string.IsNullOrEmpty(server.hostServer))
			{
				return false;
			}

			gtRequest request = gtRequest.GetRequestGameObject("update_check_network_object");
			request.Init(0.0f, true, false);
			request.Method = gtRequest.RequestMethod.Get;
			request.AppendUrl(server.gamePath + "/bundles");
			request.CallOnComplete += delegate(gtResponse response)
			{
				OnUpdateCheckResponse(response, callback);
			};
			request.Send(string.Empty);

			return true;
		}

		public int BundleCount()
		{
			return bundleDefs.Count;
		}

		/// <summary>
		/// Starts the download of the listed bundle at the index. Returns null when that bundle
		/// version is already loaded.
		/// </summary>
		public WWW LoadBundle(int index, out gtBundleDef bundleDef)
		{
			bundleDef = bundleDefs[index];
			if (AssetBundleManager.HasBundle(bundleDef.url, bundleDef.version))
			{
				return null;
			}

			return WWW.LoadFromCacheOrDownload(bundleDef.url, bundleDef.version);
		}

		private void OnUpdateCheckResponse(gtResponse response, UpdateCheckCallback callback)
		{
			Dictionary<string, object> answer = null;
			if (response.StatusCode == 200)
			{
				answer = Json.Deserialize(response.ResponseString) as Dictionary<string, object>;
			}

			if (answer == null)
			{
				gtLogger.LogWarning("web", "Update check failed: {0} {1}", response.StatusCode, response.GetStatusString());
				if (callback != null)
				{
					callback(false, 0, string.Empty, string.Empty, null);
				}
				return;
			}

			bundleDefs.Clear();
			List<object> bundles = answer.ContainsKey("bundles") ? answer["bundles"] as List<object> : null;
			if (bundles != null)
			{
				for (int i = 0; i < bundles.Count; ++i)
				{
					Dictionary<string, object> bundle = bundles[i] as Dictionary<string, object>;
					if (bundle == null || !bundle.ContainsKey("url"))
					{
						continue;
					}

					int version = bundle.ContainsKey("version") ? Convert.ToInt32(bundle["version"]) : 0;
					bundleDefs.Add(new gtBundleDef(Convert.ToString(bundle["url"]), version));
				}
			}

			string title = answer.ContainsKey("title") ? Convert.ToString(answer["title"]) : string.Empty;
			string message = answer.ContainsKey("message") ? Convert.ToString(answer["message"]) : string.Empty;
			object app = answer.ContainsKey("app") ? answer["app"] : null;

			if (callback != null)
			{
				callback(true, bundleDefs.Count, title, message, app);
			}
		}
	}
}
