// Stands in for the game's API server and asset server. It is not the real server: a plain program on
// 127.0.0.1 that answers the routes the client calls (/v1_5_1/<category>[/<action>][/<params>], as
// KwServerRequest builds them) in the shape the client parses, from the master data it ships (Data/master.json)
// and small state per device (kept in a state file when one is given), changed by what the client sends. Asset
// paths are served from Data/assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		public const string ApiVersion = "v1_5_1";
		public const int DefaultPort = 8780;

		readonly HttpListener listener = new HttpListener();
		readonly object gate = new object();
		Thread thread;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		public string DataDirectory { get; set; }

		// What a test or an operator sets on the running server; an operator's settings file (SettingsFile) overrides them.
		public int MasterVersion = 1;
		public int ErrorCodeForAll;                  // answered by every API route when not 0 (HTTP 500, or 403 for 9999)
		public long StopService = DateTimeOffset.UtcNow.AddYears(5).ToUnixTimeSeconds();
		public long StopRefund = DateTimeOffset.UtcNow.AddYears(6).ToUnixTimeSeconds();
		JsonObject settings = new JsonObject();
		public readonly List<string> Log = new List<string>();

		public static int PortFromSetting()
		{
			string value = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			return string.IsNullOrEmpty(value) ? DefaultPort : int.Parse(value);
		}

		/// <summary>A free port on the loopback, for a server of one's own.</summary>
		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public Server(int port)
		{
			Port = port == 0 ? FreePort() : port;
			DataDirectory = Path.Combine(AppContext.BaseDirectory, "Data");
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		}

		public void Start()
		{
			LoadMaster();
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			try
			{
				string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
				while (path.Contains("//")) path = path.Replace("//", "/");
				var parts = path.Trim('/').Split('/').ToList();
				lock (gate)
				{
					Log.Add(ctx.Request.HttpMethod + " " + path);
				}
				if (parts.Count == 4 && parts[0] == ApiVersion && parts[1] == "web" && parts[2] == "static")
				{
					// The server's static pages (the legal notice, web/static/tokusho) are files among the assets.
					ServeAsset(ctx, new List<string> { "assets", "s", "static", parts[3] + ".html" });
				}
				else if (parts.Count > 1 && parts[0] == ApiVersion)
				{
					Answer(ctx, parts.Skip(1), req =>
					{
						ReadSettings();
						var reply = Api(req);
						if (req.Method != "GET") SaveState();
						return reply;
					});
				}
				else if (parts.Count > 1 && parts[0] == "sollevik")
				{
					Answer(ctx, parts.Skip(1), req =>
					{
						var reply = PlatformApi(req, ctx.Request.Headers["x-sollevik-session-id"] ?? ctx.Request.Headers["SOLLEVIK_SESSID"]);
						if (req.Method != "GET") SaveState();
						return reply;
					});
				}
				else if (parts.Count > 2 && parts[0] == "twitter" && parts[1] == "1.1")
				{
					// The tweet API KwTwitter calls when no "twitter-api" setting points elsewhere.
					Answer(ctx, parts.Skip(2), req => TwitterApi(req, ctx.Request.Headers["Authorization"]));
				}
				else
				{
					ServeAsset(ctx, parts);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server stand-in: " + e);
				try { Write(ctx.Response, 500, "application/json", Encoding.UTF8.GetBytes(Envelope(null, 500, "server error").ToJsonString())); }
				catch (Exception) { }
			}
		}

		/// <summary>Answers an API request: its route runs under the state's lock, and the reply goes out as JSON.</summary>
		void Answer(HttpListenerContext ctx, IEnumerable<string> path, Func<Request, Reply> route)
		{
			var req = new Request(ctx.Request, path.ToList());
			Reply reply;
			lock (gate)
			{
				reply = route(req);
			}
			Write(ctx.Response, reply.Status, "application/json", Encoding.UTF8.GetBytes(reply.Body.ToJsonString()));
		}

		static void Write(HttpListenerResponse res, int status, string type, byte[] body)
		{
			res.StatusCode = status;
			res.ContentType = type;
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body, 0, body.Length);
			res.Close();
		}

		void ServeAsset(HttpListenerContext ctx, List<string> parts)
		{
			// The image server's paths: <ImageServerUrl>/<path>; the first segment names the asset root.
			string rel = string.Join("/", parts.Skip(1));
			if (rel.StartsWith("a/user/"))
			{
				// Players' thumbnails are kept with the server's state.
				string thumb = ThumbFile(ParseInt(rel.Substring(7)));
				if (File.Exists(thumb)) Write(ctx.Response, 200, "application/octet-stream", File.ReadAllBytes(thumb));
				else Write(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				return;
			}
			string file = Path.GetFullPath(Path.Combine(DataDirectory, "assets", rel));
			if (!file.StartsWith(Path.GetFullPath(Path.Combine(DataDirectory, "assets"))) || !File.Exists(file))
			{
				Write(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				return;
			}
			Write(ctx.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
		}

		/// <summary>The body every API answer has: the content, the session, the master version, the time and any error.</summary>
		JsonObject Envelope(JsonNode content, int errorCode, string reason)
		{
			var o = new JsonObject
			{
				["content"] = content,
				["master_version"] = MasterVersion,
				["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			};
			if (errorCode != 0)
			{
				o["error_code"] = errorCode;
				o["reason"] = reason;
			}
			return o;
		}

		Reply Ok(JsonNode content, string sessionId = null)
		{
			var body = Envelope(content, 0, null);
			if (sessionId != null) body["session_id"] = sessionId;
			return new Reply { Status = 200, Body = body };
		}

		Reply Error(int status, int code, string reason)
		{
			return new Reply { Status = status, Body = Envelope(null, code, reason) };
		}

		public class Reply
		{
			public int Status;
			public JsonObject Body;
		}

		/// <summary>One API request: method, the path after the version, the device, and the fields sent.</summary>
		public class Request
		{
			public string Method;
			public List<string> Path;
			public string Device;
			public string PlatformSession;
			public Dictionary<string, string> Fields = new Dictionary<string, string>();
			public byte[] Photo;

			public Request(HttpListenerRequest r, List<string> path)
			{
				Method = r.HttpMethod.ToUpperInvariant();
				Path = path;
				// The client sends its device id in its own app header (x-<app>app-deviceid).
				Device = r.Headers.AllKeys.Where(k => k != null && k.EndsWith("app-deviceid")).Select(k => r.Headers[k]).FirstOrDefault()
					?? r.Headers["x-sollevik-session-id"] ?? "";
				PlatformSession = r.Headers["x-sollevik-session-id"];
				foreach (string key in r.QueryString.AllKeys)
				{
					if (key != null) Fields[key] = r.QueryString[key];
				}
				if (r.HasEntityBody)
				{
					byte[] body;
					using (var ms = new MemoryStream()) { r.InputStream.CopyTo(ms); body = ms.ToArray(); }
					string type = r.ContentType ?? "";
					if (type.StartsWith("multipart/form-data"))
					{
						ReadMultipart(body, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
					}
					else
					{
						foreach (var pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
						{
							int eq = pair.IndexOf('=');
							string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
							Fields[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
						}
					}
				}
			}

			void ReadMultipart(byte[] body, string boundary)
			{
				string text = Encoding.Latin1.GetString(body);
				foreach (var part in text.Split("--" + boundary))
				{
					int head = part.IndexOf("\r\n\r\n");
					if (head < 0) continue;
					string headers = part.Substring(0, head);
					string value = part.Substring(head + 4);
					if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
					// The name may come quoted or not (HttpClient quotes only names that need it).
					var n = System.Text.RegularExpressions.Regex.Match(headers, "; *name=(\"([^\"]*)\"|[^;\r\n]*)");
					if (!n.Success) continue;
					string name = n.Groups[2].Success ? n.Groups[2].Value : n.Groups[1].Value;
					if (headers.Contains("filename=")) Photo = Encoding.Latin1.GetBytes(value);
					else Fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
				}
			}

			public string Category { get { return Path.Count > 0 ? Path[0] : ""; } }
			public string Action { get { return Path.Count > 1 ? Path[1] : ""; } }
			public string Param(int i) { return Path.Count > 2 + i ? Path[2 + i] : null; }
			public string Field(string name, string fallback = null) { string v; return Fields.TryGetValue(name, out v) ? v : fallback; }
			public int IntField(string name, int fallback = 0) { int v; return int.TryParse(Field(name), out v) ? v : fallback; }
		}
	}
}
