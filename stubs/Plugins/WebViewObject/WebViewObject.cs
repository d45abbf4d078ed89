// Stands in for the unity-webview plug-in (global WebViewObject component): a web view is a renderer, so nothing
// is drawn, and what it is given is not kept: nothing reads it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> cb = null)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void LoadURL(string url)
	{
	}

	public void EvaluateJS(string js)
	{
	}

	public void SetVisibility(bool v)
	{
	}
}
