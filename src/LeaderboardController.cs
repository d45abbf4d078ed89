/*
 * Drives a leaderboard panel that slides in from below, loads a ranking list through
 * KwSystemManager and lets the player select, follow or unfollow listed players.
 * StartShowAnimation tweens the panel into place and then opens the star tab. Each tab click
 * clears the list, fetches the player's own data if it is missing, requests the ranking and hands
 * a copy to LeaderboardListController along with three row callbacks. Those callbacks find their
 * entry in _currentLstData by the row's indexRow, so that list's order must match the rows. The
 * static Instance, playerData, currentSelectedIndex and the layout sprites are read by the list
 * and item controllers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LeaderboardController : HudControllerBase {
    [SerializeField]
    private GameObject _baseObject;
    [SerializeField]
    private ContactTabButtonController _btnStarRanking;
    [SerializeField]
    private ContactTabButtonController _btnEventRanking;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private LeaderboardListController leaderboardListCtrl;
    [SerializeField]
    private GameObject _unFollowPopupPrefab;
    /// <summary>
    /// Created on the first unfollow confirmation and reused for every later one.
    /// </summary>
    private ContactPopupController _contactPopupCtrl;

    /// <summary>
    /// Anchor the shared FlashPlayer preview is moved under while a row is selected; only its name
    /// is compared before moving.
    /// </summary>
    [SerializeField]
    private GameObject _flashPlayerParent;

    LeaderBoardMode currentRankingMode;
    /// <summary>
    /// Stays null until GetUserInfo succeeds. Each row compares its entry's UId with this, so it
    /// must be set before any list is built.
    /// </summary>
    public KwPlayerDataModel playerData;
    /// <summary>
    /// The list the row callbacks index and later pass to ReloadMyList.
    /// </summary>
    private List<KwLeaderboardData> _currentLstData;

    /// <summary>
    /// Index of the highlighted row, or -1 for none. LeaderboardListController compares each
    /// redrawn index against it.
    /// </summary>
    public int currentSelectedIndex;

    public Sprite normalLayoutSprite;
    public Sprite selectedLayoutSprite;
    public Sprite rankUpSprite;
    public Sprite rankDownSprite;

    /// <summary>
    /// Set in Awake, so a later Awake replaces it. Item and list controllers reach this panel
    /// through it.
    /// </summary>
    public static LeaderboardController Instance { get; set; }

    /// <summary>
    /// Hidden resting spot, 1000 units below the shown position at zero; both tweens move between
    /// these two points.
    /// </summary>
    Vector3 origin = new Vector3(0, -1000, 0);

    private void Awake()
    {
        // Starts off-screen so the first show tween slides in from origin.
        _baseObject.transform.localPosition = origin;

        _btnStarRanking.OnClick = OnClickStarRanking;
        _btnEventRanking.OnClick = OnClickEventRanking;
        _btnClose.onClick.AddListener(OnCloseView);

        Instance = this;

        currentSelectedIndex = -1;
    }

    private void RemoveCurrentContents()
    {
        // Clears the rows and returns the scroll to the start; runs before each reload and after
        // hiding.
        leaderboardListCtrl.ResetData();
        leaderboardListCtrl.ResetListScrollPostion();
    }

    #region Events

    //Star ranking
    private void OnClickStarRanking()
    {
        currentRankingMode = LeaderBoardMode.StarRanking;
        UpdateTabButtonState(true, false);

        InitDataWithMode(currentRankingMode);
    }

    //Event ranking
    private void OnClickEventRanking()
    {
        currentRankingMode = LeaderBoardMode.EventRanking;
        UpdateTabButtonState(false, true);

        InitDataWithMode(currentRankingMode);
    }

    //Button Close
    private void OnCloseView()
    {
        HudController.GetInstance().HideCurrentShownHud();
    }

    //Click Follow
    private void OnClickFollow(LeaderboardItemController selectedObject)
    {
        // SetData assigns indexRow from the row's position in the data, so it indexes
        // _currentLstData directly.
        int index = selectedObject.indexRow;
        KwLeaderboardData data = _currentLstData[index];

        // Following also selects the row and loads its preview.
        UpdateSelectedState(selectedObject, data);

        // On success the flag flips and the list redraws, so the row's Follow button is swapped
        // for Unfollow. On failure the flag is left unchanged and a dialog shows instead.
        KwSystemManager.Instance.SetFollowingUser(data.PlayerData.UId,
                () =>
                {
                    data.IsFollowed = true;
                    leaderboardListCtrl.ReloadMyList(_currentLstData);
                },
                (KwServerResponse err) =>
                {
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                },
                (System.Exception e) =>
                {
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                }
        );
    }

    //Click Unfollow
    private void OnClickUnFollow(LeaderboardItemController selectedObject)
    {
        int index = selectedObject.indexRow;
        KwLeaderboardData data = _currentLstData[index];

        UpdateSelectedState(selectedObject, data);

        // Nothing is sent until the player confirms. Only the OK callback runs
        // RemoveFollowingUser; the popup gets null for its other action.
        ShowPopupUnfollow(data, () =>
        {
            KwSystemManager.Instance.RemoveFollowingUser(data.PlayerData.UId,
                 () =>
                 {
                     data.IsFollowed = false;
                     leaderboardListCtrl.ReloadMyList(_currentLstData);
                 },
                 (KwServerResponse err) =>
                 {
                     HudController.GetInstance().ShowErrorMsgDialog(err);
                 },
                 (System.Exception e) =>
                 {
                     HudController.GetInstance().ShowExceptionMsgDialog(e);
                 }
             );
        }
        );
    }

    //Click Player
    private void OnSelectPlayer(LeaderboardItemController selectedObject)
    {
        int index = selectedObject.indexRow;
        KwLeaderboardData data = _currentLstData[index];
        UpdateSelectedState(selectedObject, data);
    }

    private void UpdateSelectedState(LeaderboardItemController selectedObject, KwLeaderboardData data)
    {
        // Stored before the redraw so UpdateItemInfo highlights this row and resets every other
        // row to normal.
        currentSelectedIndex = selectedObject.indexRow;

        selectedObject.UpdateSelectedState(true);
        leaderboardListCtrl.ReloadData(false);

        GameObject flashPlayer = HudController.GetInstance().FlashPlayer.gameObject;
        // Moves the shared preview under this panel only when its parent's name differs (matched
        // by name, not by object), then centers it.
        if (flashPlayer.transform.parent.name != _flashPlayerParent.name)
        {
            flashPlayer.transform.parent = _flashPlayerParent.transform;
            flashPlayer.transform.localPosition = Vector3.zero;
        }

        string clothJson = "{\"body\":\"base_c1_1\",\"Inner\":\"None\",\"cheek\":\"None\",\"costume\":\"None\",\"hair\":\"hair_2\",\"mole\":\"None\",\"mouth\":\"mouth_3\",\"nail\":\"None\",\"nose\":\"nose_12_c1\",\"outer\":\"None\",\"pants\":\"None\",\"pierce\":\"None\",\"shoes\":\"shoes_5\",\"skirt\":\"skirt_6\",\"tops\":\"tops_7\",\"eye\":\"eye_1_c1\"}";

        // The avatar load waits 0.01 seconds through WaitForSomeSeconds, so it runs on a later
        // frame than the reparenting above. If AvatarService is missing, only a log line is
        // written.
        StartCoroutine(WaitForSomeSeconds(0.01f, () =>
        {
            if (AvatarService.GetInstance() != null)
            {
                AvatarService.GetInstance().LoadAvatarData(HudController.GetInstance().FlashPlayer, clothJson, false);
            }
            else
            {
                Debug.Log("To set avata, please run at loadscene");
            }
        }));
    }

    #endregion

    private void InitDataWithMode(LeaderBoardMode mode)
    {
        // Old rows are cleared before the request, so a slow response doesn't leave the previous
        // tab's rows showing.
        RemoveCurrentContents();

        // The player's own data is fetched first, since every row compares its UId with
        // playerData.
        if (playerData == null)
        {
            GetMyPlayerData(() =>
            {
                GetContactListByMode(mode);
            }
            );
        }
        else
        {
            GetContactListByMode(mode);
        }
    }

    #region Network

    private void GetMyPlayerData(System.Action OnSucess)
    {
        if (playerData == null)
        {
            // A failed request leaves playerData null, so the next tab click asks again.
            KwSystemManager.Instance.GetUserInfo(true, -1,
                (KwPlayerDataModel player) =>
                {
                    playerData = player;

                    if (OnSucess != null)
                        OnSucess();
                },
                (KwServerResponse err) =>
                {
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                },
                (System.Exception e) =>
                {
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
        }
    }

    private void GetContactListByMode(LeaderBoardMode mode)
    {
        // Both branches pass results to InitContactsList with the requested mode. A mode matching
        // neither branch sends nothing and leaves the list empty.
        if (mode == LeaderBoardMode.StarRanking)
        {
            KwSystemManager.Instance.GetTopStarRanking(0, 100, 0,
                (List<KwLeaderboardData> rankingList) =>
                {
                    InitContactsList(mode, rankingList);
                },
                (KwServerResponse err) =>
                {
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                },
                (System.Exception e) =>
                {
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                }
            );
        }
        else if (mode == LeaderBoardMode.EventRanking)
        {
            KwSystemManager.Instance.GetTopStarRanking(0, 100, 0,
            (List<KwLeaderboardData> rankingList) =>
            {
                InitContactsList(mode, rankingList);
            },
            (KwServerResponse err) =>
            {
                HudController.GetInstance().ShowErrorMsgDialog(err);
            },
            (System.Exception e) =>
            {
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            }
        );
        }
    }

    #endregion

    private void InitContactsList(LeaderBoardMode mode, List<KwLeaderboardData> lstData)
    {
        // new List copies the container, so this list is independent of the caller's list object.
        // The list controller first receives lstData itself and only switches to this copy on
        // ReloadMyList.
        _currentLstData = new List<KwLeaderboardData>(lstData);
        leaderboardListCtrl.InitData(mode, lstData,
                (LeaderboardItemController selectedObject) =>
                {
                    OnClickFollow(selectedObject);
                },
                (LeaderboardItemController selectedObject) =>
                {
                    OnClickUnFollow(selectedObject);
                },
                (LeaderboardItemController selectedObject) =>
                {
                    OnSelectPlayer(selectedObject);
                }
            );
    }

    private void UpdateTabButtonState(bool isSelectedStarRanking, bool isSelectedEventRanking)
    {
        _btnStarRanking.SetButtonState(isSelectedStarRanking);
        _btnEventRanking.SetButtonState(isSelectedEventRanking);
    }

    private void ShowPopupUnfollow(KwLeaderboardData data, System.Action onClickOK)
    {
        if (_contactPopupCtrl == null)
        {
            // Instantiated once under PopupHudBase's object; later calls reuse it with new data.
            GameObject unFollowPopup = CreateObject(_unFollowPopupPrefab, PopupHudBase.Instance.gameObject);
            _contactPopupCtrl = unFollowPopup.GetComponent<ContactPopupController>();
        }

        _contactPopupCtrl.ShowPopupWithData(data.PlayerData.Name, data.PlayerData.UId, data.PlayerData.ThumbLast, onClickOK, null);
    }

    private GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        GameObject newObject = Instantiate(prefab);
        // SetParent keeps the world transform, which can alter localScale, so the scale is set
        // back to one after parenting.
        newObject.transform.SetParent(parent.transform);
        newObject.transform.localScale = Vector3.one;
        return newObject;
    }

    /// <summary>
    /// Snaps the panel to origin and shows it, then slides it to zero over 0.3 seconds with
    /// ease-out. The star tab opens only when the tween completes, so data loads after the panel
    /// arrives.
    /// </summary>
    public override void StartShowAnimation(float time = 0.5f)
    {
        _baseObject.transform.localPosition = origin;
        _baseObject.SetActive(true);

        HOTween.To(_baseObject.transform,
                   0.3f,
                   new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseOutSine).OnComplete(
                                                    () => OnClickStarRanking()
                     )
        );
    }

    /// <summary>
    /// Slides the panel from zero down to origin. On completion it returns FlashPlayer to
    /// HudController's flashPlayerParent, hides the panel, clears the list and then calls onFinish.
    /// </summary>
    public override void HudHideAnimation(float time = 0.5f, System.Action onFinish = null)
    {
        _baseObject.transform.localPosition = Vector3.zero;
        HOTween.To(_baseObject.transform,
                   0.3f,
                   new TweenParms().Prop("localPosition", origin).Ease(EaseType.EaseInBack).OnComplete(
                                                    () =>
                                                    {
                                                        HudController.GetInstance().FlashPlayer.transform.parent = HudController.GetInstance().flashPlayerParent.transform;
                                                        _baseObject.SetActive(false);
                                                        RemoveCurrentContents();
                                                        if (onFinish != null)
                                                        {
                                                            onFinish();
                                                        }
                                                    }
                     )
        );
    }

    /// <summary>
    /// Waits in scaled time, then runs onFinish if one was given; used here to defer the avatar
    /// load.
    /// </summary>
    System.Collections.IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);

        if (onFinish != null)
        {
            onFinish();
        }
    }
}
