/*
 * HUD for picking a contact to invite. InitDataWithMode clears the list and fetches contacts for
 * the mode from KwSystemManager while a loading object is shown. It filters the results and hands
 * them to the ContactListController with only an invite callback. Picking a row runs the caller's
 * callback with that row, then asks HudController to hide the current HUD. The hide animation
 * returns the FlashPlayer to its parent at unit scale and clears the list. A static Instance is
 * set in Awake and cleared in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContactsSelectorHudController : HudControllerBase {

    [SerializeField] private ContactListController contactListCtrl;
    [SerializeField] private Button _btnClose;

    /// <summary>
    /// Caller's callback from InitDataWithMode, run when a row's invite button is pressed.
    /// </summary>
    private System.Action<ContactsContentController> _onClickContact;
    [SerializeField]
    private GameObject messageObject;
    public static ContactsSelectorHudController Instance { get; set; }
    private ContactMode currentContactMode;
    /// <summary>
    /// -1 means no row is selected.
    /// </summary>
    public int selectedIndex;
    List<KwPlayerRelationDataModel> _currentLstData;

    private void Awake()
    {
        _btnClose.onClick.AddListener(OnCloseView);

        // The most recently awakened instance replaces any earlier one.
        Instance = this;
        this.selectedIndex = -1;
    }

    public void RemoveCurrentContents()
    {
        // Clears the rows and scroll position and drops the selection, so each mode starts empty.
        contactListCtrl.ResetData();
        contactListCtrl.ResetListScrollPostion();
        selectedIndex = -1;
    }

    public override void Initialize()
    {
        RemoveCurrentContents();
    }

    public override void HudHideAnimation(float time = 0.5F, System.Action onFinish = null)
    {
        // Cleanup runs in the base animation's completion, and the object is deactivated before
        // the caller's onFinish runs.
        base.HudHideAnimation(time, () => 
        {
            // Restore FlashPlayer
            HudController.GetInstance().FlashPlayer.transform.localScale = Vector3.one;
            // Puts the FlashPlayer back under flashPlayerParent at unit scale.
            HudController.GetInstance().FlashPlayer.transform.parent = HudController.GetInstance().flashPlayerParent.transform;
            this.RemoveCurrentContents();
            this.gameObject.SetActive(false);
            if (onFinish != null)
            {
                onFinish();
            }
        });
        
    }

    void OnCloseView()
    {
        HudController.GetInstance().HideCurrentShownHud();
    }

    
    void OnSelectPlayer(ContactsContentController selectedObject)
    {
        int playerIdx = selectedObject.indexRow;
        // indexRow is used as an index into the copy made in InitContactsList.
        KwPlayerRelationDataModel data = _currentLstData[playerIdx];

        // Update Selected State
        this.UpdateSelectedState(selectedObject, data);
    }

    void OnClickInvite(ContactsContentController selectedObject)
    {
        if(_onClickContact != null)
        {
            _onClickContact(selectedObject);
        }
        // The caller's callback runs first, while this HUD is still shown, and the close request
        // follows.
        OnCloseView();
    }

    void UpdateSelectedState(ContactsContentController selectedObject, KwPlayerRelationDataModel data)
    {
        this.selectedIndex = selectedObject.indexRow;
        // Rebinds the visible rows so highlights can follow the new index.
        this.contactListCtrl.ReloadData(false);

        StartCoroutine(WaitForSomeSeconds(0.3f, ()=> 
        {
            var obj = HudController.GetInstance().FlashPlayer.gameObject;
            var currentScale = HudController.GetInstance().gameObject.transform.localScale;

            // Sets the FlashPlayer to the reciprocal of the HudController's scale; a HudController
            // scale of (2, 2, 1) gives (0.5, 0.5, 1).
            obj.transform.localScale = new UnityEngine.Vector3(1f / currentScale.x, 1f / currentScale.y, 1f / currentScale.z);
        }));
      
    }

    /// <summary>
    /// The fetch is asynchronous; the list fills in only when a request succeeds and reaches
    /// InitContactsList.
    /// </summary>
    public void InitDataWithMode(ContactMode mode, System.Action<ContactsContentController> onClickContents)
    {
        this.RemoveCurrentContents();
        GetContactListByMode(mode);
        _onClickContact = onClickContents;
    }

    List<KwPlayerRelationDataModel> GetContactListByMode(ContactMode mode)
    {
        // Each success, server-error and exception callback below hides this again.
        HudController.GetInstance().LoadingObj.SetActive(true);
        if(mode == ContactMode.ContactModeInviteFriend)
        {
            KwSystemManager.Instance.GetFollowingOfUserId(KwGameManager.Instance.PlayerInfo.UId, (List<KwPlayerRelationDataModel> lst) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                // Remove NPC
                for(int i = lst.Count -1; i >=0; i--)
                {
                    // Invite-friend mode keeps only mutual relations that are not NPCs.
                    if(!lst[i].IsMutual || lst[i].IsNPC)
                    {
                        lst.RemoveAt(i);
                    }
                }
                InitContactsList(mode, lst);
            }, (KwServerResponse err) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }, (System.Exception e) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            });
        }
        else if(mode == ContactMode.ContactModeInviteNPC)
        {
            KwSystemManager.Instance.GetNPCContact(KwGameManager.Instance.PlayerInfo.UId, (List<KwPlayerRelationDataModel> lst) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                for(int i = lst.Count -1; i >=0; i--)
                {
                    // NPC mode keeps only NPC entries from the response.
                    if(!lst[i].IsNPC)
                    {
                        lst.RemoveAt(i);
                    }
                }
                InitContactsList(mode, lst);
            }, (KwServerResponse err) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }, (System.Exception e) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            });
        }
        else if(mode == ContactMode.ContactModeMutualFriend)
        {
            // Mutual-friend mode uses the response unfiltered.
            KwSystemManager.Instance.GetAllMutualUserID(KwGameManager.Instance.PlayerInfo.UId, (List<KwPlayerRelationDataModel> lst) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                InitContactsList(mode, lst);
            }, (KwServerResponse err) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowErrorMsgDialog(err);
            }, (System.Exception e) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            });
        }
        
        // Results arrive only through the callbacks above, so the return value is always null.
        return null;

    }
    
    void InitContactsList(ContactMode mode, List<KwPlayerRelationDataModel> lstData)
    {
        // A separate copy, so later changes to the list held by the list controller do not shift
        // the indices used by OnSelectPlayer.
        _currentLstData = new List<KwPlayerRelationDataModel>(lstData);
        // The message object is shown only when the list is empty.
        messageObject.SetActive(lstData.Count == 0);
        // Only the invite callback is given, so rows show no follow actions, and the list skips
        // its auto-selection.
        contactListCtrl.InitData(mode, lstData, null, null, null, this.OnClickInvite);
    }

    IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);
        if(onFinish != null )
        {
            onFinish();
        }
    }

    /// <summary>
    /// SetParent keeps the world transform by default, so the local scale is reset to one
    /// afterwards.
    /// </summary>
    GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        var obj = Instantiate(prefab);
        obj.transform.SetParent(parent.transform);
        obj.transform.localScale = Vector3.one;
        return obj;
    }

    void OnDestroy()
    {
        // Clears the static reference so it does not point at a destroyed object.
        Instance = null;
    }
}
