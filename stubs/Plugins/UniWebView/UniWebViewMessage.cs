// Stands in for the UniWebView 2 plug-in (global UniWebViewMessage): a message a page sends as
// "scheme://path?key=value&...", split into path and unescaped args.
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		string rest = rawMessage ?? string.Empty;
		int scheme = rest.IndexOf("://", StringComparison.Ordinal);
		if (scheme >= 0)
		{
			rest = rest.Substring(scheme + 3);
		}
		int query = rest.IndexOf('?');
		path = Uri.UnescapeDataString(query >= 0 ? rest.Substring(0, query) : rest);
		if (query >= 0)
		{
			foreach (string pair in rest.Substring(query + 1).Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
				string value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : string.Empty;
				args[key] = value;
			}
		}
	}

	public string rawMessage { get; private set; }

	public string path { get; private set; }

	public Dictionary<string, string> args { get; private set; }
}
