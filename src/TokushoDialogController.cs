/*
 * Shows a server-hosted web page in a native UniWebView inside the popup. Initialize configures
 * the view, and once the show animation completes it measures the topLeft and bottomRight marker
 * objects on screen and loads the page with edge insets that fit the view between them. The view
 * is hidden on app pause and on close, and the close callback runs after the hide animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TokushoDialogController : PopupBase
{

    System.Action
        _onClickClose = null;

    [SerializeField] ScrollRect
        scroll;
    [SerializeField] UniWebView
        webView;
    [SerializeField] GameObject
        topLeft;
    [SerializeField] GameObject
        bottomRight;

    int
        top,
        left,
        bottom,
        right;

    //--------------------------------------------------

    public void Initialize(System.Action onClickClose = null)
    {
        // The URL includes KwServerRequest.APIVersion, so the page path follows the API version.
        webView.url = KwServerRequest.ServerUrl + "/v" + KwServerRequest.APIVersion + "/web/static/tokusho";
        webView.CleanCache();
        webView.SetShowSpinnerWhenLoading(true);
        webView.backButtonEnable = false;
        webView.bouncesEnable = true;

        _onClickClose = onClickClose;
        ShowPopup(0.3f, () =>
            {
                // Insets are fractions of Unity's screen size scaled to the device's
                // DisplayMetricsAndroid pixel size, and because screen y runs upward, top is
                // measured down from the top edge. With 1080x1920 and markers at (0.1, 0.9) and
                // (0.9, 0.1): top 192, left 108, bottom 192, right 108.
                var camera = HudController.GetInstance().GetComponentInChildren<Camera>();
                var topLeftPosition = camera.WorldToScreenPoint(topLeft.transform.position);
                var bottomRightPosition = camera.WorldToScreenPoint(bottomRight.transform.position);
                
                float width = (float)DisplayMetricsAndroid.WidthPixels;
                float height = (float)DisplayMetricsAndroid.HeightPixels;
                float topLeftPositionX = topLeftPosition.x / (float)Screen.width;
                float bottomRightPositionX = bottomRightPosition.x / (float)Screen.width;
                float topLeftPositionY = topLeftPosition.y / (float)Screen.height;
                float bottomRightPositionY = bottomRightPosition.y / (float)Screen.height;

                top = Mathf.FloorToInt(height - height * topLeftPositionY);
                left = Mathf.FloorToInt(width * topLeftPositionX);
                bottom = Mathf.FloorToInt(height * bottomRightPositionY);
                right = Mathf.FloorToInt(width - width * bottomRightPositionX);

                gtLogger.Log("DisplayMetricsAndroid.WidthPixels: " + DisplayMetricsAndroid.WidthPixels);
                gtLogger.Log("DisplayMetricsAndroid.HeightPixels: " + DisplayMetricsAndroid.HeightPixels);
                gtLogger.Log("Screen.width: " + Screen.width);
                gtLogger.Log("Screen.height: " + Screen.height);
                gtLogger.Log("topLeftPosition: " + topLeftPosition.x + "x" + topLeftPosition.y);
                gtLogger.Log("bottomRightPosition: " + bottomRightPosition.x + "x" + bottomRightPosition.y);
                
                webView.Load();
                webView.insets = new UniWebViewEdgeInsets(top, left, bottom, right);
            });        
    }

    void OnApplicationPause(bool pauseStatus)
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
        // The native view is hidden first because it is drawn over the Unity scene and would
        // otherwise stay on top during the popup's hide animation.
        webView.Hide();
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HidePopup(0.3f, () =>
            {
                if (_onClickClose != null)
                {
                    _onClickClose();
                }
            });
    }

}
