/*
 * Renders one row of the feed list and forwards its button presses to callbacks supplied by the
 * owner. SetData stores the callbacks, the row index and the data model, then UpdateUI clears
 * every label and hides every optional button. After that it builds either a quest layout (NPC
 * name and avatar, fan gain, real-world location) or a normal post layout (user name, map spot,
 * and reply or delete depending on who posted). Button listeners are attached once in Start and
 * removed in OnDestroy, so they stay bound across repeated SetData calls. Each click handler reads
 * indexRow and _data from the latest SetData call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FeedContentController : ListItemController
{
    [SerializeField]
    private Image _imgAvata;

    [SerializeField]
    private Image baseImage;
    
    [SerializeField]
    private Button _btnPlayerName;

    [SerializeField]
    private Text _txtFeedName;

    [SerializeField]
    private Text _txtFeedTime;

    [SerializeField]
    private Text _txtDetailText;

    [SerializeField]
    private GameObject _objLocation;

    [SerializeField]
    private Text _txtLocation;

    [SerializeField]
    private Button _btnLike;

    [SerializeField]
    private Text _txtBtnLike;

    [SerializeField]
    private Text _txtBtnLikeTotal;

    [SerializeField]
    private GameObject _objFan;

    [SerializeField]
    private Text _txtTotalFan;

    [SerializeField]
    private Button _btnDetail;

    [SerializeField]
    private Button _btnReply;

    [SerializeField]
    private Button _btnDelete;

    /// <summary>
    /// Every callback takes an int. The like, detail, reply and delete callbacks receive the row
    /// index (indexRow), while _onShowFriendTimeline receives the poster's user id.
    /// </summary>
    private Action<int> _onClickLike;

    private Action<int> _onClickDetail;

    private Action<int> _onClickReply;
    private Action<int> _onClickDelete;
    private Action<int> _onShowFriendTimeline;
    /// <summary>
    /// The model from the last SetData call. OnClickLikeButton uses it to block a repeat like, and
    /// OnClickFriend uses it to find the poster's id.
    /// </summary>
    private KwFeedDataModel _data;

    /// <summary>
    /// Registered once per component lifetime rather than in SetData, so refilling a row does not
    /// stack duplicate listeners. Each registration is undone in OnDestroy.
    /// </summary>
    private void Start()
    {
        _btnLike.onClick.AddListener(OnClickLikeButton);
        _btnDetail.onClick.AddListener(OnClickDetailButton);
        _btnReply.onClick.AddListener(OnClickReplyButton);
        _btnDelete.onClick.AddListener(OnClickDeleteButton);
        _btnPlayerName.onClick.AddListener(OnClickFriend);
    }

    /// <summary>
    /// Any callback may be null; each click handler checks for null before invoking.
    /// </summary>
    public void SetData(int idx, KwFeedDataModel data, Action<int> onClickLike, Action<int> onClickDetail, Action<int> onClickReply, Action<int> onClickDelete, Action<int> onShowFriendTimeline)
    {
        _onClickLike = onClickLike;
        _onClickDetail = onClickDetail;
        _onClickReply = onClickReply;
        _onClickDelete = onClickDelete;
        _onShowFriendTimeline = onShowFriendTimeline;

        indexRow = idx;
        _data = data;

        UpdateUI(data);
    }

    private void UpdateUI(KwFeedDataModel data)
    {
        // A row can be filled again with different data, so every label and optional element is
        // reset first. ShowQuestFeed and ShowNormalFeed only switch on what their layout needs,
        // and any leftover text or visibility from the previous data would otherwise remain.
        _txtTotalFan.text = string.Empty;
        _txtFeedName.text = string.Empty;
        _txtLocation.text = string.Empty;
        _txtDetailText.text = string.Empty;
        _txtBtnLikeTotal.text = string.Empty;
        // The posted time is displayed exactly as the PostedAt string, with no formatting.
        _txtFeedTime.text = data.PostedAt;

        _btnLike.gameObject.SetActive(false);
        _btnReply.gameObject.SetActive(false);
        _btnDelete.gameObject.SetActive(false);
        _btnDetail.gameObject.SetActive(false);
        _objFan.gameObject.SetActive(false);
        _objLocation.gameObject.SetActive(false);

        // Posts whose UId matches the local player get a tinted background. All other posts get
        // plain white.
        if (data.UId == KwGameManager.Instance.PlayerInfo.UId)
        {
            baseImage.color = new Color32(230, 255, 245, 255);
        } 
        else
        {
            baseImage.color = Color.white;
        }

        // The test is an exact, case-sensitive comparison with "quest". Any other category value
        // is shown with the normal post layout.
        if (data.Category.Equals("quest"))
        {
            ShowQuestFeed(data);
        }
        else
        {
            ShowNormalFeed(data);
        }
    }

    private void ShowQuestFeed(KwFeedDataModel data)
    {
        _btnLike.gameObject.SetActive(true);
        _btnDetail.gameObject.SetActive(true);

        // The fan label shows only when feedParams exists and FanUpAmount is positive. For
        // example, an amount of 3 gives the prefix followed by "+3", while 0 or a negative amount
        // keeps _objFan hidden.
        if (data.feedParams == null)
        {
            _objFan.gameObject.SetActive(false);
        } 
        else if (data.feedParams.FanUpAmount > 0)
        {
            if (data.feedParams.FanUpAmount > 0)
            {
                _txtTotalFan.text = "ファン +" + data.feedParams.FanUpAmount;
            } 
            else
            {
                _txtTotalFan.text = "ファン " + data.feedParams.FanUpAmount;
            }
            _objFan.gameObject.SetActive(true);
        }
        else
        {
            _objFan.gameObject.SetActive(false);
        }
        // Sets the button and both like labels to the liked or not-liked colour, based on
        // IsMyFavorite.
        UpdateColorState(_btnLike, _txtBtnLike, _txtBtnLikeTotal, data.IsMyFavorite);
        // Without feedParams there is no NPC lookup. The name stays empty, the location stays
        // hidden and the avatar is left as it was; only the content and like count are filled
        // before returning.
        if (data.feedParams == null)
        {
            _txtDetailText.text = data.Content;
            // The like count shows only when positive. A total of 0 leaves the label empty rather
            // than showing "0".
            _txtBtnLikeTotal.text = data.TotalFavorite > 0 ? data.TotalFavorite.ToString() : string.Empty;
            return;
        }
        // A single NpcId drives both the displayed name and the avatar file that SetNpcAvatar
        // loads.
        KwNPCData npcData = KwMasterData.GetNPCDataById(data.feedParams.NpcId);

        _txtFeedName.text = npcData.Name;
        _txtDetailText.text = data.Content;

        // The location row appears only for a non-empty RealLocation. An empty string keeps the
        // row hidden from the reset in UpdateUI.
        if (data.feedParams.RealLocation.Length > 0)
        {
            _objLocation.gameObject.SetActive(true);
            _txtLocation.text = data.feedParams.RealLocation;
        }
        _txtBtnLikeTotal.text = data.TotalFavorite > 0 ? data.TotalFavorite.ToString() : string.Empty;
        SetNpcAvatar(data.feedParams.NpcId);
    }

    private void ShowNormalFeed(KwFeedDataModel data)
    {
        // Ownership decides which action is offered, so exactly one of reply and delete is
        // visible. Your own posts can be deleted, and other players' posts can be replied to.
        bool isMyProfile = KwGameManager.Instance.PlayerInfo.UId == data.UId;
        _btnReply.gameObject.SetActive(!isMyProfile);
        _btnDelete.gameObject.SetActive(isMyProfile);
        _btnDetail.gameObject.SetActive(true);
        _btnLike.gameObject.SetActive(true);
        UpdateColorState(_btnLike, _txtBtnLike, _txtBtnLikeTotal, data.IsMyFavorite);
        _txtFeedName.text = data.UserName;
        _txtDetailText.text = data.Content;
        // The spot is resolved through master data. When the lookup returns null, the location row
        // stays hidden.
        KwMapData mapData = KwMasterData.GetMapDataBySpotId(data.SpotId);

        if (mapData != null)
        {
            _objLocation.gameObject.SetActive(true);
            _txtLocation.text = mapData.name;
        }

        _txtBtnLikeTotal.text = data.TotalFavorite > 0 ? data.TotalFavorite.ToString() : string.Empty;
        SetPlayerAvata(data.UId, data.ThumbLast);
    }

    /// <summary>
    /// Loads the thumbnail asynchronously as a coroutine running on this row, keyed by the player
    /// id as a string plus thumbLast. A null sprite leaves the image with whatever sprite it
    /// already had.
    /// </summary>
    private void SetPlayerAvata(int playerId, uint thumbLast)
    {
        StartCoroutine(PlayerThumbnailManager.Instance.GetThumbnail(playerId.ToString(), thumbLast, delegate(Sprite sprite)
            {
                if (sprite != null)
                {
                    _imgAvata.sprite = sprite;
                }
            }
        ));
    }

    /// <summary>
    /// Asks the file manager for the "NPC" texture named after the id with a ".png" extension, and
    /// turns it into a sprite on success. The second delegate runs on failure and does nothing, so
    /// the avatar is unchanged.
    /// </summary>
    private void SetNpcAvatar(int npcId)
    {
        pellaNo.Manager.gtFileManager.LoadExternalTexture("NPC", npcId.ToString(), delegate(Texture2D obj)
            {
                _imgAvata.sprite = AppUtility.CreateSpriteByTexture2D(obj);
            }

            , delegate
            {
                
            },
            ".png"
        );
    }

    /// <summary>
    /// A like is forwarded only while the post is not yet liked by this player. There is no path
    /// here that removes a like.
    /// </summary>
    private void OnClickLikeButton()
    {
        if (!_data.IsMyFavorite)
        {
            if (_onClickLike != null)
            {
                _onClickLike(indexRow);
            }
        }
    }

    private void OnClickDetailButton()
    {
        if (_onClickDetail != null)
        {
            _onClickDetail(indexRow);
        }
    }

    private void OnClickReplyButton()
    {
        if (_onClickReply != null)
        {
            _onClickReply(indexRow);
        }
    }

    private void OnClickDeleteButton()
    {
        if (_onClickDelete != null)
        {
            _onClickDelete(indexRow);
        }
    }

    /// <summary>
    /// Pressing the name on one of your own posts does nothing. Otherwise the poster's user id, not
    /// the row index, is passed on.
    /// </summary>
    private void OnClickFriend()
    {
        if (_onShowFriendTimeline != null)
        {
            if (_data.UId != KwGameManager.Instance.PlayerInfo.UId)
            {
                _onShowFriendTimeline(_data.UId);
            }
        }
    }

    /// <summary>
    /// The colours come from FeedHudController.Instance, so that instance must exist whenever a row
    /// is filled. Either text argument may be null and is then skipped.
    /// </summary>
    private void UpdateColorState(Button btn, Text txt1, Text txt2, bool isActive)
    {
        Color color = isActive ? FeedHudController.Instance.colorLikeFollowPressColor : FeedHudController.Instance.colorLikeFollowNormalColor;
        btn.GetComponent<Image>().color = color;

        if (txt1 != null)
        {
            txt1.color = color;
        }

        if (txt2 != null)
        {
            txt2.color = color;
        }
    }

    /// <summary>
    /// Mirrors the registrations in Start.
    /// </summary>
    private void OnDestroy()
    {
        _btnLike.onClick.RemoveListener(OnClickLikeButton);
        _btnDetail.onClick.RemoveListener(OnClickDetailButton);
        _btnReply.onClick.RemoveListener(OnClickReplyButton);
        _btnDelete.onClick.RemoveListener(OnClickDeleteButton);
        _btnPlayerName.onClick.RemoveListener(OnClickFriend);
    }
}
