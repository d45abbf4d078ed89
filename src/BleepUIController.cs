/*
 * Drives a slide-in compose panel for posting a short feed message with an optional location and
 * mentions. StartShowAnimation resets the fields, fetches the user's following list and tweens the
 * panel and a dimming cover into view. The send button, friend-select popup and location switch
 * then edit shared state: the input text, the location text alpha, the selected mention list and
 * the reply target. OnClickBleepButton builds a comma-separated UId list and posts through
 * KwSystemManager, while OnClickCancelButton flings the panel away; once a post goes ahead, both
 * run the onClose callback after the animation time.
 */
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class BleepUIController : MonoBehaviour
{
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private GameObject baseObject;
    [SerializeField]
    private Image coverImage;
    /// <summary>
    /// Its color alpha doubles as the location flag: OnChangeSwitchLocation sets it to 1 or 0, and
    /// CheckSendButtonClickable and OnClickBleepButton treat any nonzero alpha as location on.
    /// </summary>
    [SerializeField]
    private Text _txtLocation;
    [SerializeField]
    private TweetLocationSwitchUI _switchController;

    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Text _txtCountTextInput;

    [SerializeField]
    private Text _txtReceiver;

    FeedFriendListPopupController _friendListPopupCtrl;
    [SerializeField]
    GameObject _popupPrefab;

    /// <summary>
    /// Kept so the location switch can restore the original RGB while changing only the alpha.
    /// </summary>
    Color originLocationColor;
    /// <summary>
    /// Mentions to be sent; cleared on each show and later replaced by a copy of the popup's
    /// selection.
    /// </summary>
    List<KwPlayerRelationDataModel> _lstSelectedMentionFriend;
    /// <summary>
    /// Following list from the server with NPCs removed; stays null until the first fetch returns.
    /// </summary>
    List<KwPlayerRelationDataModel> _lstFollowingUsers;

    Action _onBleepSuccess;
    Action _onClose;

    /// <summary>
    /// Set on show; OnClickBleepButton overwrites it with whether the reply target is still
    /// mentioned.
    /// </summary>
    bool isReplyMsg;
    int _currentUserIdTimeline;
    int _replyToUId;

    string _spotName;

    /// <summary>
    /// Base for the hide targets; Awake sets it to (0, 800, 0), and the hide moves offset it by one
    /// screen height up or three screen heights down.
    /// </summary>
    public Vector3 defaultLocalPosition;

    [SerializeField]
    private Button btnSend;
    [SerializeField]
    private Image buttonSendImage;
    [SerializeField]
    private Sprite disableButton;
    [SerializeField]
    private Sprite enableButton;

    /// <summary>
    /// Reply target found in the following list; passed to the popup and cleared when the popup
    /// closes or a selection is made.
    /// </summary>
    KwPlayerRelationDataModel replyToPlayerData;

    void Awake()
    {
        originLocationColor = _txtLocation.color;
        _switchController.OnChangeState = OnChangeSwitchLocation;

        inputField.onValueChange.AddListener(OnInputSomething);

        defaultLocalPosition = new Vector3(0, 800, 0);
        // The cover starts fully transparent and inactive; OnClickCancelButton uses its active
        // state to tell whether the panel is open.
        Color tempCoverImageColor = coverImage.color;
        tempCoverImageColor.a = 0;
        coverImage.color = tempCoverImageColor;
        coverImage.gameObject.SetActive(false);
    }
    public void StartShowAnimation(int currentUserId, bool isReply, int replyToUId, string spotName, Action onBleepSuccess, Action onClose)
    {
        _currentUserIdTimeline = currentUserId;
        isReplyMsg = isReply;

        _txtCountTextInput.text = "0/140";
        inputField.text = string.Empty;
        _txtReceiver.text = string.Empty;

        _replyToUId = replyToUId;
        _txtLocation.text = spotName;

        _onBleepSuccess = onBleepSuccess;
        _onClose = onClose;

        CheckSendButtonClickable();

        // Created lazily and cleared before GetFriendListData may add the reply target, so
        // mentions from a previous show do not carry over.
        if (_lstSelectedMentionFriend == null)
        {
            _lstSelectedMentionFriend = new List<KwPlayerRelationDataModel>();
        }
        _lstSelectedMentionFriend.Clear();   // เคลียร์ข้อมูลการเม้น

        // Asynchronous: the mention list and the receiver label fill in only when the server
        // answers.
        GetFriendListData(_currentUserIdTimeline);

        //*** animation
        baseObject.transform.localPosition = Vector3.up * Screen.height;
        baseObject.transform.rotation = Quaternion.identity;
        // The panel drops from one screen height above to y = 120 over 0.5 s with an overshooting
        // ease.
        HOTween.To(baseObject.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 120f, 0)).Ease(EaseType.EaseOutBack));
        coverImage.gameObject.SetActive(true);
        // iTween calls ChangeConverImageA by name on each update, fading the cover alpha from 0 to
        // 0.7; the string must match that method's name.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 0.7f, "time", 0.5f,
            "onupdate", "ChangeConverImageA"));

        inputField.ActivateInputField();
        inputField.Select();
    }
    void OnInputSomething(string text)
    {
        // The counter shows the raw length including whitespace, e.g. "hi\n" reads 3/140; the 140
        // is only displayed here.
        _txtCountTextInput.text = text.Length + "/140";
        CheckSendButtonClickable();
    }
    void CheckSendButtonClickable()
    {
        string tempContentText = inputField.text;
        // Only tabs, newlines and carriage returns are stripped, so a text made only of spaces
        // still counts as content.
        string textWithoutWhiteSpace = Regex.Replace(tempContentText, @"\t|\n|\r", string.Empty);
        // The button is disabled only when there is no usable text and location is off; e.g. empty
        // text with location on still enables it, allowing a location-only post.
        if ((inputField.text.Length == 0 || textWithoutWhiteSpace.Length == 0) && _txtLocation.color.a == 0f)
        {

            buttonSendImage.sprite = disableButton;
            btnSend.interactable = false;
            btnSend.GetComponent<ButtonScale>().enabled = false;
        }
        else
        {
            buttonSendImage.sprite = enableButton;
            btnSend.interactable = true;
            btnSend.GetComponent<ButtonScale>().enabled = true;
        }
    }

    /// <summary>
    /// Target of the iTween onupdate callbacks; changes only the alpha and keeps the cover's RGB.
    /// </summary>
    void ChangeConverImageA(float value)
    {
        Color tempCoverImageColor = coverImage.color;
        tempCoverImageColor.a = value;
        coverImage.color = tempCoverImageColor;
    }
    void HiddenCoverImage(float time = 0.5f)
    {
        // Fades from 0.7 to 0, then CoverImageInactive deactivates the cover, which makes later
        // cancel clicks return early.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.7, "to", 0, "time", time,
            "onupdate", "ChangeConverImageA", "oncomplete", "CoverImageInactive"));
    }
    void CoverImageInactive()
    {
        coverImage.gameObject.SetActive(false);
    }
    void StartHideAnimation(float time = 0.5f)
    {
        // Moves to one screen height above defaultLocalPosition, ignoring the timescale so the
        // move still runs while time is scaled down or paused.
        iTween.MoveTo(baseObject, iTween.Hash("islocal", true, "ignoretimescale", true, "time", time,
            "easetype", iTween.EaseType.easeInBack, "position", this.defaultLocalPosition + Vector3.up * Screen.height));

        // _onClose runs after the same duration as the tween, through a HudController coroutine.
        StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(time, _onClose));
    }
    public void OnClickCancelButton(float time = 0.5f)
    {

        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        // An inactive cover means the panel is not showing or has already finished hiding, so only
        // the sound plays.
        if (!coverImage.gameObject.activeInHierarchy)
        {
            return;
        }
        // Adds a random z rotation between -80 and -60 degrees while the panel falls three screen
        // heights below its base.
        iTween.RotateAdd(baseObject, iTween.Hash("islocal", true, "ignoretimescale", true, "time", time,
            "easetype", iTween.EaseType.linear, "z", UnityEngine.Random.Range(-80f, -60)));
        iTween.MoveTo(baseObject, iTween.Hash("islocal", true, "ignoretimescale", true, "time", time,
            "easetype", iTween.EaseType.easeInCubic, "position", this.defaultLocalPosition + Vector3.down * Screen.height * 3));

        // The cover fade uses its own 0.5 s default, not the time argument.
        HiddenCoverImage();
        ResetData();

        StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(time, _onClose));

    }
    public void OnClickBleepButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        bool isGetLocation = false;
        string spotName = string.Empty;
        // A nonzero alpha means the location switch is on; only this flag is sent to PostFeed, not
        // spotName.
        if (_txtLocation.color.a != 0)
        {
            spotName = _txtLocation.text;
            isGetLocation = true;
        }

        // With neither text nor location, the panel stays open and only the mention display and
        // reply target are cleared.
        if ((inputField.text.Length <= 0) && (spotName.Length <= 0))
        {
            ResetData();

            return;
        }

        // The panel and cover start hiding before the request, so they close whatever the server
        // answers.
        StartHideAnimation();
        HiddenCoverImage();

        // ******* เว็บหลักไม่ใช้ #  @<UId1>,<UId2> ส่งไปเก็บ comment แทน
        string listUIds = string.Empty;
        bool isMention = false;
        if (_lstSelectedMentionFriend != null)
        {
            // Joins the mention UIds with commas and no trailing comma, e.g. UIds 12 and 34 give
            // "12,34"; an empty list gives an empty string.
            for (int i = 0; i < _lstSelectedMentionFriend.Count; i++)
            {
                KwPlayerRelationDataModel temp = _lstSelectedMentionFriend[i];

                if (i == _lstSelectedMentionFriend.Count - 1)
                {
                    listUIds += temp.UId;
                }
                else
                {
                    listUIds += temp.UId + ",";
                }

                if (temp.UId == _replyToUId) //เช็คว่า เม้น userId ที่โดน reply หรือไม่
                {
                    isMention = true;
                }
            }
        }
        // A reply stays a reply only if its target is still among the mentions; if the user
        // removed the target in the popup, the post goes out as a plain message.
        if (isReplyMsg)
        {
            isReplyMsg = isMention;
        }

        // The loading overlay stays up until one of the three callbacks below turns it off.
        HudController.GetInstance().LoadingObj.SetActive(true); 

        KwSystemManager.Instance.PostFeed(listUIds, inputField.text, isReplyMsg, isGetLocation, () =>
        {
            KwAudioManager.GetInstance().PlayAudioByName("gift_present");
            HudController.GetInstance().LoadingObj.SetActive(false);

            if (_onBleepSuccess != null)
            {
                _onBleepSuccess();
            }

            ResetData();
        }, (KwServerResponse err) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);

            // Either branch reports the server error through ShowErrorMsgDialog.
            if (err.HttpCode == 400 && err.Reason == "text contains ng word")
            {
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }
            else
            {
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }

        }, (Exception e) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);

            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    /// <summary>
    /// เปิดป็อปอัพเพื่อเลือก player ที่ต้องการ mention
    /// </summary>
    public void OnShowFriendSelectPopup()    //Create popup
    {
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");

        // The popup is created once under the HUD popup parent and reused on later opens.
        if (_friendListPopupCtrl == null)
        {
            GameObject popupObj = HudController.GetInstance().CreateObject(_popupPrefab, HudController.GetInstance().popupParent, Vector3.zero);
            _friendListPopupCtrl = popupObj.GetComponent<FeedFriendListPopupController>();
        }

        // _lstFollowingUsers is still null here if the following list has not arrived yet.
        _friendListPopupCtrl.ShowPopupWithData(_lstFollowingUsers, replyToPlayerData, OnFinishSelectFriend, OnClosePopup);
    }

    /// <summary>
    /// ดึงรายการ following ของ user ที่ log in ออกมา เพราะ user จะสามารถ mention ได้เฉพาะ friend ที่ following เท่านั้น
    /// </summary>
    /// <param name="uId"></param>
    private void GetFriendListData(int uId)
    {
        HudController.GetInstance().LoadingObj.SetActive(true); 
        KwSystemManager.Instance.GetFollowingOfUserId(uId, (List<KwPlayerRelationDataModel> lstRelation) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            _lstFollowingUsers = new List<KwPlayerRelationDataModel>(lstRelation);
            // Removes NPC entries in place; i-- keeps the next element from being skipped after
            // RemoveAt shifts the list.
            for (int i = 0; i < _lstFollowingUsers.Count; i++)
            {
                KwPlayerRelationDataModel temp = _lstFollowingUsers[i];
                if (temp.IsNPC)
                {
                    _lstFollowingUsers.RemoveAt(i);
                    i--;
                }
            }

            //แปะรายชื่อ user ที่ต้อง mention เข้า _lstSelectedMentionFriend;
            if (isReplyMsg)
            {
                // If the reply target is not among the followed users, nothing is preselected.
                for (int i = 0; i < _lstFollowingUsers.Count; i++)
                {
                    if (_lstFollowingUsers[i].UId == _replyToUId)
                    {
                        replyToPlayerData = _lstFollowingUsers[i];
                        _lstSelectedMentionFriend.Add(_lstFollowingUsers[i]);
                        break;
                    }
                }
            }
            // Shows the preselected name, or clears the label when the list is empty.
            SetMention(_lstSelectedMentionFriend);
        }, (KwServerResponse err) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowErrorMsgDialog(err);
        }, (Exception e) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    /// <summary>
    /// เมธอดหลังจาก ปิดป็อปอัพเลือก player ซึ่งจะมีรายชื่อ player มาให้
    /// </summary>
    /// <param name="lstSelectedFriend"></param>
    void OnFinishSelectFriend(List<KwPlayerRelationDataModel> lstSelectedFriend)
    {
        replyToPlayerData = null;
        // Copies the popup's list so later changes inside the popup do not alter the mentions to
        // send.
        this._lstSelectedMentionFriend = new List<KwPlayerRelationDataModel>(lstSelectedFriend);

        SetMention(lstSelectedFriend);
    }
    /// <summary>
    /// โชว์ name ของ player ที่เลือก
    /// </summary>
    /// <param name="lstSelectedContactId"></param>
    void SetMention(List<KwPlayerRelationDataModel> lstSelectedContactId)
    {
        string text = string.Empty;

        for (int i = 0; i < lstSelectedContactId.Count; i++)
        {
            KwPlayerRelationDataModel temp = lstSelectedContactId[i];

            // Each name gets a gray @ prefix inside rich-text color tags and a trailing space,
            // e.g. Ann and Bo render as "@Ann @Bo ".
            text += string.Format("<color=#727272>@</color><color=#585858>{0}</color> ", temp.Name);
        }

        _txtReceiver.text = text;
    }

    void OnClosePopup()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        // Dropping the reply target means it is not passed to the popup on its next open.
        replyToPlayerData = null;
    }

    void OnChangeSwitchLocation(bool isEnableLocation)
    {
        if (isEnableLocation)
        {
            KwAudioManager.GetInstance().PlayAudioByName("button_positive");
            // Keeps the original RGB and toggles only the alpha, which is the state the send
            // checks read.
            _txtLocation.color = new Color(originLocationColor.r, originLocationColor.g, originLocationColor.b, 1f);
        }
        else
        {
            KwAudioManager.GetInstance().PlayAudioByName("button_negative");
            _txtLocation.color = new Color(originLocationColor.r, originLocationColor.g, originLocationColor.b, 0f);
        }
        CheckSendButtonClickable();
    }
    //เคลียร์ค่าต่างๆ
    public void ResetData()
    {
        // Leaves the input text and the selected mention list untouched; StartShowAnimation resets
        // those.
        if (_friendListPopupCtrl != null)
        {
            _friendListPopupCtrl.ClearInfo();
        }

        _txtReceiver.text = string.Empty;
        replyToPlayerData = null;
    }

    GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        // SetParent keeps the world transform by default, so the scale is forced back to one after
        // parenting.
        GameObject tempObj = Instantiate(prefab);
        tempObj.transform.SetParent(parent.transform);
        tempObj.transform.localScale = Vector3.one;

        return tempObj;
    }

    void OnDestroy()
    {
        // Removes the listener added in Awake, so a destroyed controller no longer receives input
        // changes.
        inputField.onValueChange.RemoveListener(OnInputSomething);
    }
}
