/*
 * Displays one feed entry in a panel that slides in from the right and offers like, reply and
 * delete actions. ShowDetailWithData stores the caller's callbacks and list index, fills the view
 * through UpdateData, then slides the panel from x = 1000 to 0; closing slides it back before
 * calling the close callback. Button clicks only report selectedIndex back to the caller, which
 * can call UpdateData again with new data. Quest entries show an NPC name, fan gain and location
 * from feedParams; other entries show the poster's name, map spot and thumbnail, with reply or
 * delete depending on ownership. Mentioned user names are fetched asynchronously and filled in
 * when the request returns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class FeedDetailController : MonoBehaviour {

    public GameObject baseObject;

    [SerializeField]
    private Image _imgAvata;

    [SerializeField]
    private Button _btnPlayerName;

    [SerializeField]
    private Text _txtFeedName;

    [SerializeField]
    private Text _txtFeedTime;

    [SerializeField]
    private Text _txtMention;

    [SerializeField]
    private RectTransform _rectDetail;

    [SerializeField]
    private Text _txtDetailText;

    [SerializeField]
    private GameObject _objLocation;

    [SerializeField]
    private Text _txtLocation;

    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private Button _btnLike;

    [SerializeField]
    private Text _txtBtnLike;

    [SerializeField]
    private Text _txtBtnLikeTotal;

    [SerializeField]
    private GameObject
        _objFan;

    [SerializeField]
    private Text _txtTotalFan;

    [SerializeField]
    private Button _btnReply;

    [SerializeField]
    private Button _btnDelete;

    Action<int> _onClickLike;

    Action<int> _onClickReply;

    Action<int> _onClickDelete;

    Action<int> _onShowFriendTimeline;

    Action _onCloseDetail;

    /// <summary>
    /// Position of the entry in the caller's list, handed back unchanged by the like, reply and
    /// delete callbacks.
    /// </summary>
    int selectedIndex;

    /// <summary>
    /// Last data passed to UpdateData; the like handler reads IsMyFavorite from it.
    /// </summary>
    KwFeedDataModel _data;

    /// <summary>
    /// Listeners are registered once here and removed in OnDestroy; the panel starts off-screen at
    /// x = 1000.
    /// </summary>
    void Awake() {
        _btnClose.onClick.AddListener(OnCloseDetail);
        _btnLike.onClick.AddListener(OnClickLikeButton);
        _btnReply.onClick.AddListener(OnClickReplyButton);
        _btnDelete.onClick.AddListener(OnClickDeleteButton);
        baseObject.transform.localPosition = new Vector3(1000.0f, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
    }

    public void ShowDetailWithData(KwFeedDataModel data, int index, Action<int> onClickLike, Action<int> onClickReply, Action<int> onClickDelete, Action<int> onShowFriendTimeline, Action onAnimationFinish, Action onCloseDetail) {
        _onClickLike = onClickLike;
        _onCloseDetail = onCloseDetail;
        _onClickReply = onClickReply;
        _onClickDelete = onClickDelete;
        selectedIndex = index;
        UpdateData(data);

        // Reset to the off-screen position so the slide always starts from the right, even if the
        // panel was left open.
        baseObject.transform.localPosition = new Vector3(1000.0f, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
        ShowAnimation(0.3f, () => {
            if (onAnimationFinish != null) {
                onAnimationFinish();
            }
        });
    }

    public void UpdateData(KwFeedDataModel data) {
        _data = data;
        UpdateUI(data);

        SetMention(data);
    }

    void UpdateUI(KwFeedDataModel data) {

        // Every text is cleared and every optional element hidden first, so nothing from a
        // previously shown entry remains; the layout methods then enable only what applies.
        _txtFeedName.text = string.Empty;
        _txtLocation.text = string.Empty;
        _txtDetailText.text = string.Empty;
        _txtBtnLikeTotal.text = string.Empty;
        _txtMention.text = string.Empty;
        _txtFeedTime.text = data.PostedAt;

        _btnLike.gameObject.SetActive(false);
        _btnReply.gameObject.SetActive(false);
        _btnDelete.gameObject.SetActive(false);
        _objFan.gameObject.SetActive(false);
        _objLocation.gameObject.SetActive(false);

        // Any category other than "quest" uses the normal layout.
        if (data.Category.Equals("quest")) {
            ShowQuestFeed(data);
        } else { //NORMAL
            ShowNormalFeed(data);
        }
    }

    /// <summary>
    /// Quest layout: the like button is shown, while reply and delete stay hidden from UpdateUI.
    /// </summary>
    void ShowQuestFeed(KwFeedDataModel data) {
        _btnLike.gameObject.SetActive(true);
        // When feedParams is null, the NPC name, location and avatar are skipped below.
        if (data.feedParams == null) {
            _objFan.gameObject.SetActive(false);
        } else if (data.feedParams.FanUpAmount > 0) {
            if (data.feedParams.FanUpAmount > 0) {
                _txtTotalFan.text = "ファン +" + data.feedParams.FanUpAmount;
            } else {
                _txtTotalFan.text = "ファン " + data.feedParams.FanUpAmount;
            }
                
            _objFan.gameObject.SetActive(true);
        } else {
            _objFan.gameObject.SetActive(false);
        }

        UpdateColorState(_btnLike, _txtBtnLike, _txtBtnLikeTotal, data.IsMyFavorite);

        if (data.feedParams != null) {
            // The NPC name is looked up in master data by NpcId.
            KwNPCData npcObj = KwMasterData.GetNPCDataById(data.feedParams.NpcId);
            _txtFeedName.text = npcObj.Name;
        }

        _txtDetailText.text = data.Content;

        // The location row is shown only for a non-empty RealLocation.
        if (data.feedParams != null && data.feedParams.RealLocation.Length > 0) {
            _objLocation.gameObject.SetActive(true);
            _txtLocation.text = data.feedParams.RealLocation;
        }

        // A zero count leaves the text blank rather than showing 0.
        _txtBtnLikeTotal.text = data.TotalFavorite > 0 ? data.TotalFavorite.ToString() : string.Empty;

        if (data.feedParams != null) {
            SetNpcAvatar(data.feedParams.NpcId);
        }
    }

    /// <summary>
    /// Compares the signed-in player's UId with the poster's: the owner gets delete, anyone else
    /// gets reply.
    /// </summary>
    void ShowNormalFeed(KwFeedDataModel data) {
        bool isFeedOwner = KwGameManager.Instance.PlayerInfo.UId == data.UId;
        _btnReply.gameObject.SetActive(!isFeedOwner);
        _btnDelete.gameObject.SetActive(isFeedOwner);
        _btnLike.gameObject.SetActive(true);
        UpdateColorState(_btnLike, _txtBtnLike, _txtBtnLikeTotal, data.IsMyFavorite);
        
        _txtFeedName.text = data.UserName;
        
        _txtDetailText.text = data.Content;
        
        // The location is shown only when the spot id maps to master map data.
        KwMapData mapObj = KwMasterData.GetMapDataBySpotId(data.SpotId);
        if (mapObj != null) {
            _objLocation.gameObject.SetActive(true);
            _txtLocation.text = mapObj.name;
        }
        
        _txtBtnLikeTotal.text = data.TotalFavorite > 0 ? data.TotalFavorite.ToString() : string.Empty;
        SetPlayerAvata(data.UId, data.ThumbLast);
    }

    /// <summary>
    /// Runs the thumbnail load as a coroutine on this component; a null sprite leaves the current
    /// image unchanged.
    /// </summary>
    void SetPlayerAvata(int playerId, uint thumbLast) {
        
        StartCoroutine(PlayerThumbnailManager.Instance.GetThumbnail(playerId.ToString(), thumbLast, (sprite) => {
            if (sprite != null) {
                _imgAvata.sprite = sprite;
            }
        }));
    }
	

    /// <summary>
    /// Loads an external PNG named by the NPC id from the "NPC" location and builds a sprite from
    /// it; the failure callback does nothing, so the current image stays.
    /// </summary>
    void SetNpcAvatar(int npcId) {
        pellaNo.Manager.gtFileManager.LoadExternalTexture("NPC", npcId.ToString(), (obj) => {
            _imgAvata.sprite = AppUtility.CreateSpriteByTexture2D(obj);
        }, () => {
        }, ".png");
    }

    /// <summary>
    /// Mentions is a comma-separated id string that is re-joined with '/' for the multi-user
    /// request, e.g. "12,34" becomes "12/34". The returned names are joined with ", " into the
    /// mention text. An empty string skips the request and leaves the text cleared by UpdateUI.
    /// </summary>
    void SetMention(KwFeedDataModel data) {
        string listId = string.Empty;
        if (data.Mentions.Length > 0) {
            string[] arrMention = data.Mentions.Split(',');
            for (int i = 0; i < arrMention.Length; i++) {
                string mention = arrMention[i];
                if(i == arrMention.Length - 1) {
                    listId += mention;
                } else {
                    listId += mention + "/";
                }
            }
            
            KwSystemManager.Instance.GetMultiUserInfo(listId, (lstPlayer) => {
                string listName = string.Empty;
                for (int i = 0; i < lstPlayer.Count; i++) {
                    if (i == lstPlayer.Count - 1) {
                        listName += lstPlayer[i].Name;
                    } else {
                        listName += lstPlayer[i].Name + ", ";
                    }
                }
                _txtMention.text = listName;
            }, (err) => {
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }, (e) => {
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            });
        }
    }

    /// <summary>
    /// Colors the button image and any non-null texts with the pressed or normal color held by
    /// FeedHudController.Instance.
    /// </summary>
    void UpdateColorState(Button btn, Text txt1, Text txt2, bool isActive) {
        Color color = isActive ? FeedHudController.Instance.colorLikeFollowPressColor : FeedHudController.Instance.colorLikeFollowNormalColor;
        btn.GetComponent<Image>().color = color;
        if (txt1 != null) {
            txt1.color = color;
        }
        if (txt2 != null) {
            txt2.color = color;
        }
    }

    void OnCloseDetail() {
        HideAnimation(0.3f, () => {
            if (_onCloseDetail != null) {
                _onCloseDetail();
            }
        });
    }

    /// <summary>
    /// A click does nothing while the entry is already liked; the view changes only when the caller
    /// passes new data to UpdateData.
    /// </summary>
    void OnClickLikeButton() {
        if (!_data.IsMyFavorite && _onClickLike != null) {
            _onClickLike(selectedIndex);
        }
    }

    void OnClickReplyButton() {
        if (_onClickReply != null) {
            _onClickReply(selectedIndex);
        }
    }

    void OnClickDeleteButton() {
        if (_onClickDelete != null) {
            _onClickDelete(selectedIndex);
        }
    }

    #region Animation

    public void ShowAnimation(float time, Action onFinish = null) {
        Vector3 targetPos = new Vector3(0.0f, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
        // Only x is tweened between 1000 and 0; y and z are kept as they are, with EaseInSine
        // coming in and EaseOutSine going out.
        HOTween.To(baseObject.transform, time, new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseInSine).OnComplete(() => {
            if (onFinish != null) {
                onFinish();
            }
        }));
    }
	
    public void HideAnimation(float time, Action onFinish = null) {
        Vector3 targetPos = new Vector3(1000.0f, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
        HOTween.To(baseObject.transform, time, new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutSine).OnComplete(() => {
            if (onFinish != null) {
                onFinish();
            }
        }));
    }

    #endregion

    void OnDestroy() {
        _btnClose.onClick.RemoveListener(OnCloseDetail);
        _btnLike.onClick.RemoveListener(OnClickLikeButton);
        _btnReply.onClick.RemoveListener(OnClickReplyButton);
        _btnDelete.onClick.RemoveListener(OnClickDeleteButton);
    }
	
}
