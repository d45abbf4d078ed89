// Stands in for the UniWebView 2 plug-in (global UniWebView component): a web view is a renderer, so nothing is
// drawn. It keeps the URL, insets and settings it is given; Load() fetches the URL over HTTP, keeps the page's HTML
// and shows it (until Hide), and reports the outcome to OnLoadComplete on the engine stand-in's frame loop
// (UnityEngine.StandIn.Player.BeginWork/EndWork); a page's "uniwebview://path?key=value" message, handed to
// ReceivedMessage, reaches OnReceivedMessage.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

	public event LoadCompleteDelegate OnLoadComplete;

	public event ReceivedMessageDelegate OnReceivedMessage;

	private static readonly HttpClient http = new HttpClient();

	public string url;

	public UniWebViewEdgeInsets insets;

	public bool backButtonEnable;

	public bool bouncesEnable;

	/// <summary>The HTML of the page last loaded, and whether the view shows it (from its load until Hide).</summary>
	public string page;

	public bool shown;

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	/// <summary>There is no page cache in the stand-in, so there is nothing to clear.</summary>
	public void CleanCache()
	{
	}

	public void Load()
	{
		string target = url;
		UnityEngine.StandIn.Player.BeginWork();
		Task.Run(async () =>
		{
			bool success;
			string error = null, html = null;
			try
			{
				using (HttpResponseMessage res = await http.GetAsync(target).ConfigureAwait(false))
				{
					success = res.IsSuccessStatusCode;
					html = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!success)
					{
						error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				success = false;
				error = e.Message;
			}
			UnityEngine.StandIn.Player.EndWork(() =>
			{
				page = html;
				shown = success;
				if (this != null && OnLoadComplete != null)
				{
					OnLoadComplete(this, success, error);
				}
			});
		});
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		shown = page != null;
		if (finishAction != null)
		{
			finishAction();
		}
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		shown = false;
		if (finishAction != null)
		{
			finishAction();
		}
	}

	public void EvaluatingJavaScript(string javaScript)
	{
	}

	/// <summary>What the page does when it opens a "uniwebview://..." link: the message goes to OnReceivedMessage.</summary>
	public void ReceivedMessage(string rawMessage)
	{
		if (OnReceivedMessage != null)
		{
			OnReceivedMessage(this, new UniWebViewMessage(rawMessage));
		}
	}
}
