// Stands in for the unity-webview plug-in (global WebViewObject component): a web view is a renderer, so nothing
// is drawn. It keeps the URL, margins and visibility it is given and the scripts it is asked to run.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> callFromJS;

	/// <summary>The URL last loaded.</summary>
	public string Url { get; private set; }

	/// <summary>The margins last set: left, top, right, bottom.</summary>
	public int[] Margins { get; private set; }

	public bool Visible { get; private set; }

	/// <summary>The scripts the game asked the page to run, oldest first.</summary>
	public readonly List<string> EvaluatedJS = new List<string>();

	public void Init(Action<string> cb = null)
	{
		callFromJS = cb;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Margins = new int[] { left, top, right, bottom };
	}

	public void LoadURL(string url)
	{
		Url = url;
	}

	public void EvaluateJS(string js)
	{
		EvaluatedJS.Add(js);
	}

	public void SetVisibility(bool v)
	{
		Visible = v;
	}
}
