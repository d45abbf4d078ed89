// Stands in for the Unity engine (UnityEngine.WWW): real HTTP over HttpClient (and file:// reads), run in the
// background; a coroutine that yields it waits until it is done. Frames wait for it through
// UnityEngine.StandIn.Player.BeginWork/EndWork. (Unity's WWW is not a CustomYieldInstruction; here that is how
// it is yielded.)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

		private readonly string m_Url;
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private volatile bool m_Done;
		private byte[] m_Bytes;
		private string m_Error;
		private AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		// With postData it is a POST (form-encoded unless the headers say otherwise); without, a GET.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Player.BeginWork();
			Task.Run(() => Fetch(postData, headers));
		}

		// No cache here: it downloads every time.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public bool isDone { get { return m_Done; } }

		public override bool keepWaiting { get { return !m_Done; } }

		// Null while loading and on success; the status ("404 Not Found") or the failure otherwise.
		public string error { get { return m_Done ? m_Error : null; } }

		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// A new texture from the downloaded image each time it is asked for.
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && m_Done && m_Error == null)
				{
					m_AssetBundle = new AssetBundle();
					m_AssetBundle.name = Path.GetFileName(new Uri(m_Url).AbsolutePath);
				}
				return m_AssetBundle;
			}
		}

		public void Dispose()
		{
			m_Cancel.Cancel();
		}

		private async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(m_Url);
				if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath))
						m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token);
					else
						m_Error = "Couldn't open file " + uri.LocalPath;
				}
				else if (uri.Scheme == "http" || uri.Scheme == "https")
				{
					HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else
								request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
						if (!response.IsSuccessStatusCode)
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				else
					m_Error = "Unsupported URL " + m_Url;
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done = true;
				Player.EndWork();
			}
		}
	}
}
