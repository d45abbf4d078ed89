/*
 * Drives the feed screen. It fetches either the everyone timeline or the player's own timeline
 * from the server, hands a copy to FeedListController, and handles the actions raised by rows and
 * the detail panel. Those callbacks receive an index into currentListFeedData, so that list must
 * stay aligned with the rows on screen. Likes update the model in place and reload the list, and
 * deletes remove the entry by index. Each server call shows the shared loading object and hides it
 * again on success, server error or exception. The posting (bleep), confirmation and
 * friend-timeline views are created on first use under the HUD popup parent and then reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FeedHudController : HudControllerBase
{
    [SerializeField]
    private FeedListController _feedListCtrl;

    [SerializeField]
    private FeedDetailController _feedDetailCtrl;
    private FeedFriendTimelineController _friendTimelineCtrl;

    [SerializeField]
    private GameObject _friendTimelinePrefab;
    private BleepUIController _bleepUIController;

    [SerializeField]
    private GameObject bleepPrefab;

    [SerializeField]
    private ContactTabButtonController _btnAllFeedTab;

    [SerializeField]
    private ContactTabButtonController _btnMyFeed;

    [SerializeField]
    private GameObject _commonPopupPrefab;
    private CommonPopupController _commonPopupCtrl;

    [SerializeField]
    private Button _btnClose;

    /// <summary>
    /// Read by FeedContentController.UpdateColorState: the normal colour for posts not yet liked,
    /// the press colour for liked ones.
    /// </summary>
    public Color colorLikeFollowNormalColor = new Color(0.6392157f, 0.6392157f, 0.6392157f, 1f);
    public Color colorLikeFollowPressColor = new Color(0.5882353f, 0.79607844f, 0.7647059f, 1f);

    /// <summary>
    /// A composite format with a single placeholder that receives the text shown after the @ mark,
    /// wrapped in two colour tags.
    /// </summary>
    [HideInInspector]
    public string mentionFormat = "<color=#A3A3A3>@</color> <color=#727272>{0}</color> ";
    /// <summary>
    /// Remembered so that a refresh after posting or replying reloads the same tab.
    /// </summary>
    private FeedMode currentFeedMode;
    /// <summary>
    /// A copy of the last fetched timeline, whose positions match row indices. The same list
    /// instance is passed to FeedListController, which is why RemoveCurrentContents clearing it
    /// empties the list controller's data too.
    /// </summary>
    private List<KwFeedDataModel> currentListFeedData;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Rows read the like colours through it, and
    /// FeedListController uses it to refetch data.
    /// </summary>
    public static FeedHudController Instance
    {
        get;
        set;
    }

    /// <summary>
    /// The tab handlers are assigned rather than added, so each tab invokes only its own handler
    /// here.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        _btnClose.onClick.AddListener(OnCloseView);

        _btnAllFeedTab.OnClick = OnClickAllFeed;
        _btnMyFeed.OnClick = OnClickMyFeed;
    }

    /// <summary>
    /// Clears old content, loads the everyone tab, then hides the detail panel.
    /// </summary>
    public override void Initialize()
    {
        RemoveCurrentContents();
        OnClickAllFeed();
        _feedDetailCtrl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Once the base hide animation completes, the contents are cleared and the HUD is deactivated
    /// before the caller's onFinish runs.
    /// </summary>
    public override void HudHideAnimation(float time = 0.5f, Action onFinish = null)
    {
        base.HudHideAnimation(time, delegate
            {
                RemoveCurrentContents();
                gameObject.SetActive(false);
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        );
    }

    private void OnCloseView()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HudController.GetInstance().HideCurrentShownHud();
    }

    public void OnClickAllFeed()
    {
        KwAudioManager.GetInstance().PlayAudioByName("selection");
        currentFeedMode = FeedMode.FeedModeAll;
        UpdateTabButtonState(true, false);
        InitDataWithMode(currentFeedMode);
    }

    public void OnClickMyFeed()
    {
        KwAudioManager.GetInstance().PlayAudioByName("selection");
        _feedDetailCtrl.gameObject.SetActive(false);
        currentFeedMode = FeedMode.FeedModeMine;
        UpdateTabButtonState(false, true);
        InitDataWithMode(currentFeedMode);
    }

    /// <summary>
    /// The current location HUD text is passed as the location for the new post. The posting view
    /// is created once and kept until its close callback destroys it and nulls the field, so the
    /// next open creates a fresh one.
    /// </summary>
    public void OnClickBleeperButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        string mapData = HudController.GetInstance().locationHudController.locationText.text.text;

        if (_bleepUIController == null)
        {
            GameObject go = HudController.GetInstance().CreateObject(bleepPrefab, HudController.GetInstance().popupParent, Vector3.zero);
            _bleepUIController = go.GetComponent<BleepUIController>();
        }

        // Passes false together with -1 where OnClickReply passes true and the feed author's user
        // id. A successful post reloads the current tab.
        _bleepUIController.StartShowAnimation(KwGameManager.Instance.PlayerInfo.UId, false, -1, mapData, delegate
            {
                OnBleepSuccess();
            }
            , delegate
            {
                Destroy(_bleepUIController.gameObject);
                _bleepUIController = null;
            }
        );
    }

    /// <summary>
    /// The model is fetched by index before the request and captured by the callbacks. The success
    /// path therefore updates that same object, reloads the rows (the count is unchanged, so only
    /// their contents refresh) and updates the detail panel if it is showing.
    /// </summary>
    private void OnClickLike(int index)
    {
        KwAudioManager.GetInstance().PlayAudioByName("exp_get");
        KwFeedDataModel feedData = currentListFeedData[index];
        HudController.GetInstance().LoadingObj.SetActive(true);
        KwSystemManager.Instance.PostFavorites(feedData.Id, delegate (int numFavorite, int plusFan, int friendPlusFan, int myFans)
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            feedData.IsMyFavorite = true;
            feedData.TotalFavorite = numFavorite;
            _feedListCtrl.ReloadMyList(currentListFeedData);
            if (_feedDetailCtrl.gameObject.activeInHierarchy)
            {
                _feedDetailCtrl.UpdateData(feedData);
            }

            // The player's total fan count is overwritten with myFans only when this like earned
            // fans, meaning plusFan is above 0.
            if (plusFan > 0)
            {
                KwGameManager.Instance.PlayerInfo.TotalFan = myFans;
            }
        }

        , delegate(KwServerResponse err)
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            // Server error code 1000 gets a dedicated confirmation dialog. Every other server
            // error uses the generic error dialog.
            if (err.ErrorCode == 1000)
            {
                HudController.GetInstance().ShowModalDialog("確認", "自分のつぶやきにイイネ！はできません", null, null, "はい");
            }
            else
            {
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }
        }

        , delegate(Exception e)
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    /// <summary>
    /// Opens the detail panel for the tapped row with the same action handlers as the list. The
    /// first empty delegate does nothing, and the second hides the panel.
    /// </summary>
    private void OnClickDetail(int index)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        KwFeedDataModel feedData = currentListFeedData[index];
        _feedDetailCtrl.gameObject.SetActive(true);
        _feedDetailCtrl.ShowDetailWithData(feedData, index, OnClickLike, OnClickReply, OnClickDelete, OnShowFriendTimeline, delegate
            {

            }, delegate
            {
                _feedDetailCtrl.gameObject.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Uses the same posting-view flow as OnClickBleeperButton, but marked as a reply to the tapped
    /// feed's author.
    /// </summary>
    private void OnClickReply(int index)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        KwFeedDataModel feedData = currentListFeedData[index];
        string locationInfo = HudController.GetInstance().locationHudController.locationText.text.text;

        if (_bleepUIController == null)
        {
            GameObject go = HudController.GetInstance().CreateObject(bleepPrefab, HudController.GetInstance().popupParent, Vector3.zero);
            _bleepUIController = go.GetComponent<BleepUIController>();
        }

        _bleepUIController.StartShowAnimation(KwGameManager.Instance.PlayerInfo.UId, true, feedData.UId, locationInfo, delegate
            {
                OnBleepSuccess();
            }
            , delegate
            {
                Destroy(_bleepUIController.gameObject);
                _bleepUIController = null;
            }
        );
    }

    /// <summary>
    /// Nothing is sent until the player presses OK in the confirmation popup. On success the entry
    /// is removed at the captured index from currentListFeedData, and that list is passed to
    /// RemoveItem so the list controller drops the same row.
    /// </summary>
    private void OnClickDelete(int index)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        KwFeedDataModel feedData = currentListFeedData[index];
        InitCommonPopup();
        var title = "投稿の解除";
        var detail = "投稿を解除してもよろしいですか？";
        _commonPopupCtrl.ShowPopupWithData(title, detail, delegate (PopupButtonType buttonType)
        {
            if (buttonType == PopupButtonType.OK)
            {
                HudController.GetInstance().LoadingObj.SetActive(true);
                KwSystemManager.Instance.DeleteFeed(feedData.Id, delegate
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    currentListFeedData.RemoveAt(index);
                    _feedListCtrl.RemoveItem(index, currentListFeedData);
                    
                    // The detail panel may be showing the deleted post, so it is animated out over
                    // 0.3 s and then deactivated.
                    if (_feedDetailCtrl.gameObject.activeInHierarchy)
                    {
                        _feedDetailCtrl.HideAnimation(0.3f,delegate
                            {
                                _feedDetailCtrl.gameObject.SetActive(false);
                            }
                        );
                    }
                }

                , delegate (KwServerResponse err)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                }

                , delegate (Exception e)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
            }
        });
    }

    /// <summary>
    /// Receives a user id, not a row index. The timeline view is instantiated on first use and
    /// reused afterwards.
    /// </summary>
    private void OnShowFriendTimeline(int playerId)
    {
        if (_friendTimelineCtrl == null)
        {
            GameObject go = HudController.GetInstance().CreateObject(_friendTimelinePrefab, HudController.GetInstance().popupParent, Vector3.zero);
            _friendTimelineCtrl = go.GetComponent<FeedFriendTimelineController>();
        }
        _friendTimelineCtrl.ShowFriendTimeline(playerId, true);
    }

    /// <summary>
    /// After a successful post, the detail panel is hidden and the current tab is refetched so the
    /// new post appears.
    /// </summary>
    private void OnBleepSuccess()
    {
        KwAudioManager.GetInstance().PlayAudioByName("gift_present");
        _feedDetailCtrl.gameObject.SetActive(false);
        InitDataWithMode(currentFeedMode);
    }

    private void UpdateTabButtonState(bool isSelectAllFeed, bool isSelectMyFeed)
    {
        _btnAllFeedTab.SetButtonState(isSelectAllFeed);
        _btnMyFeed.SetButtonState(isSelectMyFeed);
    }

    private void InitDataWithMode(FeedMode mode)
    {
        GetListDataByMode(mode);
    }

    /// <summary>
    /// Public because FeedListController calls it for pull-to-refresh. onFinish runs only on a
    /// successful fetch; the error paths show a dialog instead.
    /// </summary>
    public void GetListDataByMode(FeedMode mode, Action onFinish = null)
    {
        HudController.GetInstance().LoadingObj.SetActive(true);
        if (mode == FeedMode.FeedModeAll)
        {
            KwSystemManager.Instance.GetHomeTimeLine(delegate(List<KwFeedDataModel> feedList)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    ShowListData(mode, feedList);

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                , delegate(KwServerResponse err)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                }

                , delegate(Exception e)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
        } 
        else if (mode == FeedMode.FeedModeMine)
        {
            KwSystemManager.Instance.GetPrivateTimeLine(delegate(List<KwFeedDataModel> feedList)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    ShowListData(mode, feedList);

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                , delegate(KwServerResponse err)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                }

                , delegate(Exception e)
                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
        }
    }

    /// <summary>
    /// Clears the old list first, then copies the fetched data into a new list, since the previous
    /// instance has just been emptied.
    /// </summary>
    private void ShowListData(FeedMode mode, List<KwFeedDataModel> lstData)
    {
        RemoveCurrentContents();
        currentListFeedData = new List<KwFeedDataModel>(lstData);

        _feedListCtrl.InitData(mode, currentListFeedData, OnClickLike, OnClickDetail, OnClickReply, OnClickDelete, OnShowFriendTimeline);
    }

    /// <summary>
    /// Clears the list in place rather than replacing it, because FeedListController holds the same
    /// instance and must see it empty as well.
    /// </summary>
    private void RemoveCurrentContents()
    {
        if (_friendTimelineCtrl != null)
        {
            _friendTimelineCtrl.ResetData();
        }

        _feedListCtrl.ResetData();
        _feedListCtrl.ResetListScrollPostion();

        if (currentListFeedData != null)
        {
            currentListFeedData.Clear();
        }
    }

    /// <summary>
    /// Instantiates the prefab under the parent, then resets the local scale to one so the new
    /// object is not scaled by the parent.
    /// </summary>
    private GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        GameObject go = Instantiate(prefab) as GameObject;

        go.transform.SetParent(parent.transform);
        go.transform.localScale = Vector3.one;

        return go;
    }

    /// <summary>
    /// Creates the confirmation popup on first use and keeps it for later deletes.
    /// </summary>
    private void InitCommonPopup()
    {
        if (_commonPopupCtrl == null)
        {
            GameObject go = HudController.GetInstance().CreateObject(_commonPopupPrefab, HudController.GetInstance().popupParent, Vector3.zero);
            _commonPopupCtrl = go.GetComponent<CommonPopupController>();
        }
    }

    /// <summary>
    /// Clears the static Instance and destroys any open posting view along with this HUD.
    /// </summary>
    private void OnDestroy()
    {
        Instance = null;

        if (_bleepUIController != null)
        {
            Destroy(_bleepUIController.gameObject);
            _bleepUIController = null;
        }
    }
}
