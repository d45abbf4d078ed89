/*
 * One contact row that shows either an NPC or a player. For an NPC it shows job, rank, a
 * favorite-point gauge and an avatar texture loaded from an external file. For a player it shows
 * location, name, rank, a friendship gauge when the relation is mutual, and a downloaded
 * thumbnail. Awake wires the four buttons to handlers that pass this row to callbacks stored by
 * SetData. SetData then chooses the NPC or player layout and sets which buttons show for the given
 * ContactMode. The row owns the NPC texture and sprite it creates, replacing them on each load and
 * destroying the texture in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactsContentController : ListItemController {

    [SerializeField] GameObject _rankObject;
    [SerializeField] Image _imgRankType;
    [SerializeField] Image _imgRankText;
    [SerializeField] Image _imgAvata;
    [SerializeField] Image _imgMutualFriend;
    [SerializeField] Image _imgLayout;
    [SerializeField] GameObject _locationObj;
    [SerializeField] Text _txtLocation;
    [SerializeField] Text _txtName;
    [SerializeField] Text _txtNpcName;
    [SerializeField] Text _txtDescription;
    [SerializeField] Text _txtFriendStatus;
    [SerializeField] UnityEngine.UI.Button _btnUnfollow;
    [SerializeField] UnityEngine.UI.Button _btnFollow;
    [SerializeField] UnityEngine.UI.Button _btnInvite;
    [SerializeField] UnityEngine.UI.Button _btnPlayer;
    [SerializeField] Text _txtFriendProgess;
    [SerializeField] SlideBarController _friendProgessGauge;
    [SerializeField] Image _imgFavorite;

    [SerializeField] Text _txtCareer;
    [SerializeField]
    GameObject _careerObject;
    [SerializeField]
    GameObject _NpcObject;
    [SerializeField]
    GameObject _PlayerObject;
  
    /// <summary>
    /// Record from the most recent SetData, exposed read-only through ContactData.
    /// </summary>
    KwPlayerRelationDataModel _contactData;
    public KwPlayerRelationDataModel ContactData
    {
        get
        {
            return _contactData;
        }
    }
    private System.Action<ContactsContentController> _onSelectFollow;
    private System.Action<ContactsContentController> _onSelectUnFollow;
    private System.Action<ContactsContentController> _onSelectPlayer;
    private System.Action<ContactsContentController> _onClickInvite;


    private int currentAvaId;
    private int currentNpcId;

    /// <summary>
    /// Texture from the last successful SetNpcAvatar load; this row destroys it when it is replaced
    /// or when the row is destroyed.
    /// </summary>
    Texture2D cachedTexture;
    void Awake()
    {
        // Listeners are added once here and removed in OnDestroy.
        _btnFollow.onClick.AddListener(OnClickFollow);
        _btnUnfollow.onClick.AddListener(OnClickUnFollow);
        _btnPlayer.onClick.AddListener(OnSelectPlayer);
        _btnInvite.onClick.AddListener(OnClickInvite);

        // Hide Button
        _btnUnfollow.gameObject.SetActive(false);
        _btnFollow.gameObject.SetActive(false);
        _btnInvite.gameObject.SetActive(false);
        // These start hidden; SetData and UpdateButtonState decide their state per record.
        _imgMutualFriend.gameObject.SetActive(false);
    }

    public void SetData(int idx, ContactMode mode, KwPlayerRelationDataModel contactData, System.Action<ContactsContentController> onClickFollow, System.Action<ContactsContentController> onClickUnFollow, System.Action<ContactsContentController> onSelectPlayer, System.Action<ContactsContentController> onClickInvite = null)
    {
        // indexRow is what callers read back to find this row's record in their own list.
        indexRow = idx;
        _contactData = contactData;

        // Set call back 
        _onSelectFollow = onClickFollow;
        _onSelectUnFollow = onClickUnFollow;
        _onSelectPlayer = onSelectPlayer;
        _onClickInvite = onClickInvite;

        // The career and NPC groups follow IsNPC, the player group is the opposite, and the mutual
        // badge is independent of both.
        _careerObject.SetActive(contactData.IsNPC);
        _imgMutualFriend.gameObject.SetActive(contactData.IsMutual);
        _NpcObject.SetActive(contactData.IsNPC);
        _PlayerObject.SetActive(!contactData.IsNPC);

        if(contactData.IsNPC)
        {
            SetNPCInfo(contactData);
        }
        else
        {
            SetPlayerInfo(contactData);
        }

        this.UpdateButtonState(mode, contactData);
        // SetData always leaves the row unselected; the list controller applies the highlight
        // afterwards.
        this.UpdateSelectedState(false);
    }

    void SetNPCInfo(KwPlayerRelationDataModel contactData)
    {
        // Only y is overwritten, to 0 for NPCs and 8 for players, so x and z survive and the row
        // can switch between the two kinds repeatedly.
        var originalPos = _rankObject.transform.localPosition;
        _locationObj.SetActive(false);
        _txtLocation.text = string.Empty;
        // NPC master data is looked up by the record's UId.
        var npcData = KwMasterData.GetNPCDataById(contactData.UId);

        _txtCareer.text = npcData.Job;
        _rankObject.transform.localPosition = new Vector3(originalPos.x, 0f, originalPos.z);
        RankingController.Instance.SetStarText(_imgRankType, _imgRankText, ((RankingLevelType)npcData.Rank));

        // NPC rows always show the gauge, while player rows show it only for mutual relations.
        _friendProgessGauge.gameObject.SetActive(true);
        _friendProgessGauge.ImgForeground.sprite = ContactSpriteManager.Instance.GetSpriteByName("gage_b");

        _imgFavorite.sprite = ContactSpriteManager.Instance.GetSpriteByName("icon_contacts_friendship");
        // The favorite icon is tilted 9 degrees about z for NPCs; SetPlayerInfo sets it back to 0
        // when it shows the gauge.
        _imgFavorite.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 9));
        // Both are out arguments, so these starting values are always replaced by the lookup.
        int currentMax = 0;
        int currentLevelMaxExp = 1;

        // Returns the favorite entry for this level and point total and outputs the current
        // level's maximum points.
        var friendProgessData = KwMasterData.GetFavoriteDataByLevelAndCurrentPoint(npcData, contactData.FavoritePoint,  contactData.FavoriteLv, out currentMax, out currentLevelMaxExp);
           

        // With 40 points and a level maximum of 100, the text reads "40/100" and the gauge is set
        // to 40 of 100.
        _txtFriendProgess.text = contactData.FavoritePoint + "/" + currentLevelMaxExp;
        _friendProgessGauge.SetValue(contactData.FavoritePoint, currentLevelMaxExp);
        _txtFriendStatus.text = friendProgessData.FavoriteType;
        // Repeats the same id lookup to get the display name.
        _txtNpcName.text = KwMasterData.GetNPCDataById(contactData.UId).Name;

        this.SetNpcAvatar(contactData.UId);
    }

    void SetPlayerInfo(KwPlayerRelationDataModel contactData)
    {
        var originalPos = _rankObject.transform.localPosition;
        var mapData = KwMasterData.GetMapDataBySpotId(contactData.LocationId);
        if (mapData != null)
        {
            _locationObj.SetActive(true);
            _txtLocation.text = mapData.name;
        }
        else
        {
            _locationObj.SetActive(false);
            _txtLocation.text = string.Empty;
        }
        _txtName.text = contactData.Name;
        _rankObject.transform.localPosition = new Vector3(originalPos.x, 8f, originalPos.z);
        RankingController.Instance.SetStarText(_imgRankType, _imgRankText, ((RankingLevelType)contactData.Rank));

        // For non-mutual players the gauge is hidden and the progress and status texts are not
        // updated.
        _friendProgessGauge.gameObject.SetActive(contactData.IsMutual);
        if (contactData.IsMutual)
        {
            _friendProgessGauge.ImgForeground.sprite = ContactSpriteManager.Instance.GetSpriteByName("gage_d");
            _imgFavorite.sprite = ContactSpriteManager.Instance.GetSpriteByName("icon_contacts_user");
            _imgFavorite.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            var friendProgessData = KwMasterData.GetFriendshipDataByFriendshipLv(contactData.FriendShipLv);

            // An unknown friendship level falls back to level 1 data, so MaxPoint and FriendType
            // are still filled.
            if(friendProgessData == null)
            {
                friendProgessData = KwMasterData.GetFriendshipDataByFriendshipLv(1);
            }

            _txtFriendProgess.text = contactData.FriendShipPoint + "/" + friendProgessData.MaxPoint;
            _friendProgessGauge.SetValue(contactData.FriendShipPoint, friendProgessData.MaxPoint);
            _txtFriendStatus.text = friendProgessData.FriendType;
        }

        this.SetPlayerAvata(contactData.UId, contactData.ThumbLast);
    }

    /// <summary>
    /// Falls back to the shared "avatar_thumbnail" sprite when no thumbnail is returned.
    /// </summary>
    void SetPlayerAvata(int playerId, uint thumbLast)
    {
        StartCoroutine(PlayerThumbnailManager.Instance.GetThumbnail(playerId.ToString(), thumbLast, sprite =>
        {
            if (sprite != null)
            {
                _imgAvata.sprite = sprite;
            }
            else
            {
                _imgAvata.sprite = ContactSpriteManager.Instance.GetSpriteByName("avatar_thumbnail");
            }
        }));
    }

    void SetNpcAvatar(int npcId)
    {
        pellaNo.Manager.gtFileManager.LoadExternalTexture("NPC", npcId.ToString(), (obj) =>
        {
            // The current sprite is destroyed only if it was built from the cached texture, so
            // shared sprites from ContactSpriteManager are left alone.
            if (this.cachedTexture != null && _imgAvata.sprite != null && _imgAvata.sprite.texture == this.cachedTexture)
            {
                Destroy(_imgAvata.sprite);
            }
            // The old texture is destroyed unless the loader returned the same object again.
            if (this.cachedTexture != null && this.cachedTexture != obj)
            {
                Destroy(this.cachedTexture);
            }
            // The new sprite wraps the loaded texture, which is kept so it can be released later.
            _imgAvata.sprite = AppUtility.CreateSpriteByTexture2D(obj);
            this.cachedTexture = obj;
        }, () => 
        {
            // On failure the fallback sprite is shown and cachedTexture keeps its previous value.
            _imgAvata.sprite = ContactSpriteManager.Instance.GetSpriteByName("avatar_thumbnail");
        }, ".png");
    }

    /// <summary>
    /// Selection only swaps the background between the highlighted and plain panel sprites.
    /// </summary>
    public void UpdateSelectedState(bool isSelected)
    {
        if(isSelected)
        {
            _imgLayout.sprite = ContactSpriteManager.Instance.GetSpriteByName("profile_panel_highlights_2");
        }
        else
        {
            _imgLayout.sprite = ContactSpriteManager.Instance.GetSpriteByName("profile_panel");
        }
    }

    /// <summary>
    /// Follower mode shows unfollow for mutual relations and follow otherwise. Follow mode shows
    /// only unfollow, Common shows none, and the three invite modes show only invite. Any other
    /// mode leaves the buttons as they were.
    /// </summary>
    void UpdateButtonState(ContactMode mode, KwPlayerRelationDataModel contactData)
    {
        if(mode == ContactMode.ContactModeFollower)
        {
            _btnUnfollow.gameObject.SetActive(contactData.IsMutual);
            _btnFollow.gameObject.SetActive(!contactData.IsMutual);
            _btnInvite.gameObject.SetActive(false);
        }
        else if(mode == ContactMode.ContactModeFollow)
        {
            _btnUnfollow.gameObject.SetActive(true);
            _btnFollow.gameObject.SetActive(false);
            _btnInvite.gameObject.SetActive(false);
        }
        else if(mode == ContactMode.ContactModeCommon)
        {
            _btnUnfollow.gameObject.SetActive(false);
            _btnFollow.gameObject.SetActive(false);
            _btnInvite.gameObject.SetActive(false);
        }
        else if(mode == ContactMode.ContactModeInviteFriend)
        {
            _btnInvite.gameObject.SetActive(true);
            _btnUnfollow.gameObject.SetActive(false);
            _btnFollow.gameObject.SetActive(false);
        }
        else if(mode == ContactMode.ContactModeInviteNPC)
        {
            _btnInvite.gameObject.SetActive(true);
            _btnUnfollow.gameObject.SetActive(false);
            _btnFollow.gameObject.SetActive(false);
        }
        else if(mode == ContactMode.ContactModeMutualFriend)
        {
            _btnInvite.gameObject.SetActive(true);
            _btnUnfollow.gameObject.SetActive(false);
            _btnFollow.gameObject.SetActive(false);
        }

        // for NPC
        if(contactData.IsNPC)
        {
            // NPCs never show follow or unfollow, whatever the mode; the invite button keeps the
            // mode's setting.
            _btnUnfollow.gameObject.SetActive(false);
            _btnFollow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Public so ContactListController can select a row from code as well as by button.
    /// </summary>
    public void OnSelectPlayer()
    {
        if(_onSelectPlayer != null)
        {
            this._onSelectPlayer(this);
        }
    }

    void OnClickFollow()
    {
        if(_onSelectFollow != null)
        {
            this._onSelectFollow(this);
        }
    }

    void OnClickUnFollow()
    {
        if(_onSelectUnFollow != null)
        {
            this._onSelectUnFollow(this);
        }
    }

    void OnClickInvite()
    {
        if(_onClickInvite != null)
        {
            this._onClickInvite(this);
        }
    }

    void OnDestroy()
    {
        // Releases the last NPC texture and detaches the listeners added in Awake.
        if (cachedTexture != null)
        {
            Destroy(cachedTexture);
        }
        _btnFollow.onClick.RemoveListener(OnClickFollow);
        _btnUnfollow.onClick.RemoveListener(OnClickUnFollow);
        _btnPlayer.onClick.RemoveListener(OnSelectPlayer);
        _btnInvite.onClick.RemoveListener(OnClickInvite);
    }
}
