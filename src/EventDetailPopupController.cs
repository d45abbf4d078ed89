/*
 * Popup that shows an event's pages in an embedded UniWebView with up to three tabs: play, today
 * and time-limited. ShowPopupWithData stores the three URLs and the close callback, picks the
 * layout and background from the feature type, then shows the popup and opens the play tab. Each
 * tab loads its URL after a short delay that turns two anchor objects into pixel insets for the
 * web view. Messages from the page are routed by path to registered handlers, and commands queued
 * through AddEventDetaiWebViewCommand run as JavaScript once a page load succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;

public class EventDetailPopupController : PopupBase
{
    [SerializeField]
    private ContactTabButtonController btnPlay;
    [SerializeField]
    private ContactTabButtonController btnToday;
    [SerializeField]
    private ContactTabButtonController btnTimeLimit;
    [SerializeField]
    private GameObject btnTab;
    [SerializeField]
    private GameObject tabLine;
    private string _urlPlay;
    private string _urlToday;
    private string _urlTimeLimit;
    /// <summary>
    /// URL last passed to ShowWebView; OnClickRefresh loads it again.
    /// </summary>
    private string tempUrl;
	
    [SerializeField]
    private UniWebView webView;
	
	[SerializeField]
	private GameObject topLeft;
	[SerializeField]
	private GameObject bottomRight;
	[SerializeField]
	private GameObject noTabButtonTopLeft;
	/// <summary>
	/// The topLeft anchor as first seen, kept so a mission feature can switch back to it after
	/// noTabButtonTopLeft has replaced topLeft.
	/// </summary>
	private GameObject defaultTopLeft;
	
	/// <summary>
	/// Insets in device pixels, computed in ShowWebView from the anchor positions.
	/// </summary>
	private int top;
	private int left;
	private int bottom;
	private int right;
    /// <summary>
    /// Commands waiting for the next successful load; OnLoadComplete runs them in order and then
    /// empties the list, while a failed load keeps them.
    /// </summary>
    private List<EventDetaiWebViewCommand> webViewCommandList = new List<EventDetaiWebViewCommand>();
	
	
    // Webview Action call back
    public delegate void WebViewUIActCallBack(UniWebViewMessage message);
    /// <summary>
    /// Maps a message path to its handler; filled once by SetActCallBack.
    /// </summary>
    private Dictionary<string, WebViewUIActCallBack> webViewUIActCallBack = new Dictionary<string, WebViewUIActCallBack>();

	
    // UI update
	[SerializeField]
	private Sprite[] backgroundSpriteArray;
	[SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Image backgroundInnerImage;
	

    private Action _onClickClose;

    public void ShowPopupWithData(string urlPlay, string urlToday, string urlTimeLimit, Action onClickClose, KwFeatureData featureData)
    {
        // Handlers are registered only while the dictionary is empty, so showing again adds none;
        // commands queued for an earlier show are dropped here.
        SetActCallBack();
        webViewCommandList.Clear();

        _onClickClose = onClickClose;
        _urlPlay = urlPlay;
        _urlToday = urlToday;
        _urlTimeLimit = urlTimeLimit;
        if(defaultTopLeft == null)
        {
            defaultTopLeft = topLeft;
        }
        // Only mission features keep the tab buttons; every other type hides them and uses the
        // anchor meant for the layout without tabs.
        if(featureData.Type.Equals("mission") == false)
        {

			topLeft = noTabButtonTopLeft;
            btnTab.SetActive(false);
            tabLine.SetActive(false);
        }
        else
        {
            topLeft = defaultTopLeft;
            btnTab.SetActive(true);
            tabLine.SetActive(true);
        }

		
		// 背景色選択
		if(backgroundSpriteArray.Length > 0)
		{
			
			// When the array is not empty it needs at least two sprites: improve, vacation and
			// team get the first sprite tinted with the inner panel shown, other types get the
			// second sprite untinted with the panel hidden.
			if(featureData.Type.Equals("improve")||featureData.Type.Equals("vacation") ||featureData.Type.Equals("team"))
			{
				backgroundImage.sprite = backgroundSpriteArray[0];
				backgroundImage.color = new  Color32(225,95,95,255);
				backgroundInnerImage.gameObject.SetActive(true);
				backgroundInnerImage.color = new Color32(254,228,224,255);
			}
			else
			{
				backgroundImage.sprite = backgroundSpriteArray[1];
				backgroundImage.color = new Color32(255,255,255,255);
				backgroundInnerImage.gameObject.SetActive(false);
			}
			
		}
		
		
        // The play tab opens from the callback passed to ShowPopup.
        ShowPopup(0.3f, () =>
        {
            OnClickPlay();
        });
    }

    private void ShowWebView(string url)
    {
        tempUrl = url;
        webView.url = url;
        webView.backButtonEnable = false;
        // Every tab switch or refresh clears the web view cache before loading.
        webView.CleanCache();


        webView.SetShowSpinnerWhenLoading(true);
        webView.bouncesEnable = true;
        // These handlers are removed before being added, so each message or load event reaches
        // the handler once however many calls are made.
        webView.OnReceivedMessage -= OnReceivedMessage;
        webView.OnLoadComplete -= OnLoadComplete;
        webView.OnReceivedMessage += OnReceivedMessage;
        webView.OnLoadComplete += OnLoadComplete;
		
		
		// The anchors are read after a 0.3 second wait run through HudController, and the page
		// load starts inside the same callback.
		StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f,()=>{
						
			
			
			Camera camera = HudController.GetInstance().GetComponentInChildren<Camera>();
			
			Vector3 topLeftViewportPosition = camera.WorldToScreenPoint(topLeft.transform.position); // 左上
			Vector3 bottomRightViewportPosition = camera.WorldToScreenPoint(bottomRight.transform.position); // 右下
			
			float width = DisplayMetricsAndroid.WidthPixels;
			float height = DisplayMetricsAndroid.HeightPixels;
			
			// Anchor screen positions become fractions of Unity's screen size and are then scaled
			// to the Android display size in pixels, so the two sizes need not match.
			float left_ratio = topLeftViewportPosition.x / Screen.width;
			float right_ratio = bottomRightViewportPosition.x / Screen.width;
			
			// Screen y grows upward, so the top-left anchor's y gives the top inset measured down
			// from the top edge; e.g. height 1920 and a top-left at 0.9 of the screen height give
			// top = 1920 - 1728 = 192.
			float bottom_ratio = topLeftViewportPosition.y / Screen.height; 
			float top_ratio = bottomRightViewportPosition.y / Screen.height;
			
			// webViewのinsetは上下左右の順番で設定する
			top = Mathf.FloorToInt(height - (height * bottom_ratio));
			left = Mathf.FloorToInt(width * left_ratio);
			bottom = Mathf.FloorToInt(height * top_ratio);
			// E.g. width 1080 and a bottom-right at 0.95 of the screen width give right =
			// floor(1080 - 1026) = 54.
			right = Mathf.FloorToInt(width  - (width * right_ratio));
			
			
			webView.Load();
			
			webView.insets = new UniWebViewEdgeInsets(top,left,bottom,right);
			
		}));
    }

    /// <summary>
    /// Hides the native web view while the app is paused and shows it again on resume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(webView != null)
        {
            if(pauseStatus)
            {
                webView.Hide();
            }else{
                webView.Show();
            }
        }
    }

    private void SetActCallBack()
    {
        if(webViewUIActCallBack.Count == 0)
        {
            RegisterWebViewUIActCallBack(EventDetaiWebViewUIActCallBack.PostFeatureLike, PostFeatureLikeCallBack);
            RegisterWebViewUIActCallBack(EventDetaiWebViewUIActCallBack.OpenGiftbox, OpenGiftboxCallBack);
        }
    }

    // Call back
    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {

        gtLogger.Log("WebView OnReceivedMessage : " + message.rawMessage);
    
        string actionName = message.path;
     
        // Paths without a registered handler are only logged.
        if(webViewUIActCallBack.ContainsKey(actionName))
        {
            webViewUIActCallBack[actionName](message);
        }
    }

    // Register action name and call back function
    private void RegisterWebViewUIActCallBack(string actName,WebViewUIActCallBack func)
    {
        // A second registration under the same name keeps the first handler.
        if(!webViewUIActCallBack.ContainsKey(actName))
        {
            webViewUIActCallBack.Add(actName,func);
        }
    }

    private void PostFeatureLikeCallBack(UniWebViewMessage message)
    {

        // Acts only for an improve event whose accepted-start flag is set: it sets the status of
        // the shop named in shop_id to 10 and marks game data for saving; shop_id must be present
        // and numeric, since a missing key or Convert.ToInt32 on bad text throws.
        if(message.args.ContainsKey("event_key"))
        {
            string eventName = message.args["event_key"];
            GameEventInstanceBase gameEvent = GameEventManager.Instance.GetEventInstance(eventName);
            if(gameEvent != null && gameEvent.GetEventType() == "improve")
            {
                GameEventImproveManager improveManager = gameEvent as GameEventImproveManager;
                if(improveManager.GetImproveAccpetedStart())
                {
                    int shopID = Convert.ToInt32(message.args["shop_id"]);
                    improveManager.SetShopInviteCallStatus(shopID,10);
                    KwGameManager.Instance.MarkForSave(true);                   
                }
            }

        }
    }
    private void OpenGiftboxCallBack(UniWebViewMessage message)
    {
        // Opens the gift box popup, then closes this popup with its sound and close callback.
        HudController.GetInstance().ShowGiftBoxPopup(null);
        OnClickClose();
    }

    private void OnLoadComplete(UniWebView webView , bool success , string errorMessage)
    {
        if(success)
        {
            // Queued commands run only after a successful load, in the order they were added.
            foreach(EventDetaiWebViewCommand command in webViewCommandList)
            {
                CallWebviewFunction(command);
            }

            // クリア
            webViewCommandList.Clear();
        }
        else
        {
            Debug.LogError("Something wrong in webview loading: " + errorMessage);
        }

    }
	
    #region Button event

    public void OnClickPlay()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        UpdateTabButtonState(true,false,false);
        ShowWebView(_urlPlay);
    }

    public void OnClickToday()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        UpdateTabButtonState(false,true,false);
        ShowWebView(_urlToday);
    }
    public void OnClickTimeLimit()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        UpdateTabButtonState(false,false,true);
        ShowWebView(_urlTimeLimit);
    }

    /// <summary>
    /// Exactly one tab shows as selected, matching the URL about to load.
    /// </summary>
    private void UpdateTabButtonState(bool isSelectPlay,bool isSelectToday,bool isSelectTimeLimit)
    {
        btnPlay.SetButtonState(isSelectPlay);
        btnToday.SetButtonState(isSelectToday);
        btnTimeLimit.SetButtonState(isSelectTimeLimit);
    }
    public void OnClickRefresh()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // Reloads whichever tab was shown last, since ShowWebView stores every URL it gets in
        // tempUrl.
        ShowWebView(tempUrl);
    }
    public void OnClickClose()
    {
        // The native web view is hidden at once, before the hide animation, and _onClickClose runs
        // from HidePopup's callback.
        webView.Hide();
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HidePopup(0.3f,()=>{
            if(_onClickClose != null)
            {
                _onClickClose();
            }
        });
    }
#endregion

    #region JS Bridge

    /// <summary>
    /// Null commands are ignored; the others wait for the next successful page load.
    /// </summary>
    public void AddEventDetaiWebViewCommand(EventDetaiWebViewCommand command)
    {
        if(command == null)
        {
            return;
        }

        webViewCommandList.Add(command);
    }

    private void CallWebviewFunction(EventDetaiWebViewCommand command)
    {
        if(command == null)
        {
            return;
        }

        if(command.action ==  EventDetaiWebViewAction.BtnClick)
        {
            // Builds a jQuery selector from param, e.g. param buy gives $('#buy').click(), so the
            // page must provide jQuery and an element with that id; other actions are ignored.
            string js = "$('#" + command.param + "').click()";
            webView.EvaluatingJavaScript(js);
        }
    }

    #endregion
}
