/*
 * One row of a friend-request list. SetData stores the row index, record and follow callback, then
 * fills in the location, name, rank stars and thumbnail. It shows either a follow button or an
 * already-friend marker, based on ContactRequestPopupController.IsAlreadyFriend. Pressing follow
 * reports this row's index and record through the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactRequestFriendItemController : ListItemController {


    [SerializeField] GameObject _rankObject;
    [SerializeField] Image _imgRankType;
    [SerializeField] Image _imgRankText;
    [SerializeField] Image _imgAvata;
    [SerializeField] GameObject _locationObj;
    [SerializeField] Text _txtLocation;
    [SerializeField] Text _txtName;
    [SerializeField] GameObject btnFollow;
    [SerializeField] GameObject btnAlreadyFriend;

    KwPlayerDataModel _contactData;
   
    private System.Action<int, KwPlayerDataModel> _onSelectFollow;

    public void SetData(int idx,  KwPlayerDataModel contactData, System.Action<int, KwPlayerDataModel> onClickFollow)
    {
        indexRow = idx;
        _contactData = contactData;

        // Set call back 
        _onSelectFollow = onClickFollow;

        SetPlayerInfo(contactData);
    }


    void SetPlayerInfo(KwPlayerDataModel contactData)
    {
        // The record's Location is looked up as a map spot; with no match, the location group is
        // hidden and its text cleared.
        var mapData = KwMasterData.GetMapDataBySpotId(contactData.Location);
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

        // Reads _contactData, which SetData assigns before calling this method, so that order must
        // be kept.
        var isAlreadyFriend = ContactRequestPopupController.IsAlreadyFriend(_contactData.UId);
        // The two buttons are exact opposites, so exactly one of them is visible.
        btnFollow.SetActive(!isAlreadyFriend);
        btnAlreadyFriend.SetActive(isAlreadyFriend);

        // Update Ranking
        RankingController.Instance.SetStarText(_imgRankType, _imgRankText, (RankingLevelType)contactData.Rank);
       

        this.SetPlayerAvata(contactData.UId, contactData.ThumbLast);
    }

    void SetPlayerAvata(int playerId, uint thumbLast)
    {
        // Falls back to the shared "avatar_thumbnail" sprite when no thumbnail is returned.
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

    public void OnClickFollow()
    {
        if(_onSelectFollow != null)
        {
            // Passes indexRow so the handler can find this record in its own list.
            this._onSelectFollow(indexRow, _contactData);
        }
    }

    void OnDestroy()
    {
       
    }
}
