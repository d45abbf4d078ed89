/*
 * Shows the credits page in a native web view inside a popup, fitted to the rectangle between two
 * marker objects. Initialize configures the view. Once the popup has shown, it converts the
 * markers' screen positions into pixel insets and loads the page. Pausing the app hides the view
 * and resuming shows it again. Closing hides the view before the popup animates away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreaditDialogController : PopupBase
{
	private System.Action _onClickClose;
	
	[SerializeField]
	private ScrollRect scroll;

	[SerializeField]
	private UniWebView webView;
	[SerializeField]
	private GameObject topLeft;
	[SerializeField]
	private GameObject bottomRight;

	/// <summary>
	/// Edge insets in DisplayMetricsAndroid pixels, computed in Initialize and passed to the web
	/// view.
	/// </summary>
	private int top;
	private int left;
	private int bottom;
	private int right;
	
	public void Initialize(System.Action onClickClose = null)
	{
		webView.url = KwServerRequest.ImageServerUrl + "/s/credit/credits.html";
		webView.CleanCache ();
		webView.SetShowSpinnerWhenLoading (true);
		webView.backButtonEnable = false;
		webView.bouncesEnable = true;
		_onClickClose = onClickClose;
		ShowPopup (0.3f, () => {
			var camera = HudController.GetInstance().GetComponentInChildren<Camera>();
			var topLeftPosition = camera.WorldToScreenPoint(topLeft.transform.position);
			var bottomRightPosition = camera.WorldToScreenPoint(bottomRight.transform.position);

			float width = DisplayMetricsAndroid.WidthPixels;
			float height = DisplayMetricsAndroid.HeightPixels;
			float leftScale = topLeftPosition.x / Screen.width;
			float rightScale = bottomRightPosition.x / Screen.width;
			float bottomScale = topLeftPosition.y / Screen.height;
			float topScale = bottomRightPosition.y / Screen.height;
			
			// Marker positions are taken as fractions of Screen size and then scaled by the
			// display's pixel size. Example: display 1080x1920, Screen 540x960, topLeft at (54,
			// 864) and bottomRight at (486, 96) give left = 108, top = floor(1920 - 1728) = 192,
			// bottom = 192 and right = floor(1080 - 972) = 108.
			top = Mathf.FloorToInt(height - (height * bottomScale));
			left = Mathf.FloorToInt(width * leftScale);
			bottom = Mathf.FloorToInt(height * topScale);
			right = Mathf.FloorToInt(width- (width * rightScale));
			
			gtLogger.Log ("DisplayMetricsAndroid.WidthPixels: " + DisplayMetricsAndroid.WidthPixels);
			gtLogger.Log ("DisplayMetricsAndroid.HeightPixels: " + DisplayMetricsAndroid.HeightPixels);
			gtLogger.Log ("Screen.width: " + Screen.width);
			gtLogger.Log ("Screen.height: " + Screen.height);
			
			gtLogger.Log ("topLeftPosition: " + topLeftPosition.x + "x" + topLeftPosition.y);
			gtLogger.Log ("bottomRightPosition: " + bottomRightPosition.x + "x" + bottomRightPosition.y);
			webView.Load ();
			webView.insets = new UniWebViewEdgeInsets (top, left, bottom, right);
		});
	}
	
	private void OnApplicationPause(bool pauseStatus) 
	{
		if (webView != null) 
		{
			if (pauseStatus) 
			{
				webView.Hide();
			}
			else 
			{
				webView.Show();
			}
		}
	}

	public void OnClickClose()
	{
		webView.Hide ();
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		HidePopup(0.3f, () => {
			if(_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}
}
