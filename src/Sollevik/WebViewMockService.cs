using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// The SDK's web view, off the phone: it keeps which screen shows which URL, and shows nothing.
	/// </summary>
	public class WebViewMockService : IWebViewService
	{
		private Dictionary<string, string> opened = new Dictionary<string, string>();

		public void Open(string id, string url)
		{
			opened[id] = url;
			Logger.Log("WebViewMockService", "open " + id + ": " + url);
		}

		public void Close(string id)
		{
			if (opened.Remove(id)) {
				Logger.Log("WebViewMockService", "close " + id);
			}
		}
	}
}
