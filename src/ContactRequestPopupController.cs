/*
 * Lists player entries in a scrolling popup built by the ListController base, and lets the user
 * follow each one, removing its row on success. ShowFriendListRequest keeps the list, toggles the
 * empty-list label and runs the open animation; rows are created only after that animation
 * finishes, through InitWithTotalElement, and each row is filled by UpdateItemInfo. Follow
 * requests go through KwSystemManager with a loading indicator shown until one of its three
 * callbacks returns. The shield object is active while rows are being built or removed. Closing
 * fades the backdrop, shrinks the panel, calls ResetData and then the caller's close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class ContactRequestPopupController : ListController {

    public GameObject baseObject;
    public GameObject alpha;

    [HideInInspector]
    public UnityEngine.UI.Image alphaBkgr;

    [SerializeField]
    private GameObject txtNoFriend;

    [SerializeField]
    private GameObject shield;

    /// <summary>
    /// Stored by ShowFriendListRequest and run after the close animation and ResetData.
    /// </summary>
    Action _onClose;

    /// <summary>
    /// Holds the same list object the caller passed in, so RemoveItem's RemoveAt also shortens the
    /// caller's list.
    /// </summary>
    List<KwPlayerDataModel> _lstFriendResult;
	
    public void ShowFriendListRequest(List<KwPlayerDataModel> lstFriendResult, Action onClose) {

        // Both branches store the list and only the empty-state label differs; an empty list still
        // opens the popup with zero rows.
        if (lstFriendResult.Count == 0) {
            txtNoFriend.SetActive(true);
            _lstFriendResult = lstFriendResult;
        } else {
            txtNoFriend.SetActive(false);
            _lstFriendResult = lstFriendResult;
        }
		
        _onClose = onClose;
        // The shield is turned on here and is turned off once the open animation ends and the
        // rows are built.
        shield.SetActive(true);
        ShowPopup(0.3f, () => {
            // The row count is read when the scale-in ends, not when the method is called.
            InitWithTotalElement(_lstFriendResult.Count);
            shield.SetActive(false);
        });
    }

    /// <summary>
    /// Scans ContactsHudController.tempFriendAndMutual for an entry with a matching UId; returns
    /// false when that list is null or holds no match.
    /// </summary>
    public static bool IsAlreadyFriend(int uId) {
        bool result = false;
        if (ContactsHudController.tempFriendAndMutual != null) {
            for (int i = 0; i < ContactsHudController.tempFriendAndMutual.Count; ++i) {
                KwPlayerRelationDataModel other = ContactsHudController.tempFriendAndMutual[i];
                if (other.UId == uId) {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    #region On click events

    public void OnCloseView() {
        HidePopup(0.3f, () => {
            ResetData();
            if (_onClose != null) {
                _onClose.Invoke();
            }
        });
    }

    /// <summary>
    /// index is the row position given to the item in UpdateItemInfo, and a successful follow
    /// removes that row. On an error or exception the loading indicator is hidden, a dialog is
    /// shown and the row stays.
    /// </summary>
    void OnClickFollow(int index, KwPlayerDataModel player) {
        HudController.GetInstance().LoadingObj.SetActive(true);
        KwSystemManager.Instance.SetFollowingUser(player.UId, () => {
            HudController.GetInstance().LoadingObj.SetActive(false);
            RemoveItem(index);
        }, (err) => {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowErrorMsgDialog(err);
        }, (e) => {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    #endregion

    #region List Controller methods

    /// <summary>
    /// The data entry is removed first so RemoveObjectAtIndex receives the new total; e.g. with 3
    /// entries, removing index 1 passes 2. When the last entry goes, the empty label is shown
    /// again.
    /// </summary>
    void RemoveItem(int index) {
        shield.SetActive(true);
        _lstFriendResult.RemoveAt(index);
        RemoveObjectAtIndex(index, _lstFriendResult.Count, () => {
            shield.SetActive(false);
            if (_lstFriendResult.Count == 0) {
                txtNoFriend.SetActive(true);
            }
        });
    }

    public override void UpdateItemInfo(int index, GameObject objItem) {
        // Row objects whose index lies past the current list are left untouched, e.g. after
        // removals have shortened it.
        if (index < _lstFriendResult.Count) {
            KwPlayerDataModel player = _lstFriendResult[index];
            ContactRequestFriendItemController itemController = objItem.GetComponent<ContactRequestFriendItemController>();
            itemController.SetData(index, player, OnClickFollow);
            objItem.name = "ContactFriend " + index;
        }
    }

    #endregion

    #region Animation

    /// <summary>
    /// The backdrop fades to half alpha over a fixed 0.5 s whatever time is passed, while the panel
    /// scales from zero with EaseOutBack; onFinish is tied only to the scale tween.
    /// </summary>
    public virtual void ShowPopup(float time, Action onFinish = null) {
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");

        // The backdrop Image is looked up on first use and cached in alphaBkgr.
        if (alphaBkgr == null) {
            alphaBkgr = alpha.GetComponent<UnityEngine.UI.Image>();
        }
        Color alphaColor = alphaBkgr.color;
        alphaColor.a = 0.5f;

        HOTween.To(alphaBkgr, 0.5f, new TweenParms().Prop("color", alphaColor).Ease(EaseType.Linear));
        alpha.SetActive (true);
        baseObject.SetActive (true);
        Vector3 targetScale = Vector3.one;
        baseObject.transform.localScale = Vector3.zero;
        HOTween.To(baseObject.transform, time, new TweenParms().Prop("localScale", targetScale).Ease(EaseType.EaseOutBack).OnComplete(() => {
            if (onFinish != null) {
                onFinish.Invoke();
            }
        }));
    }
	
    public virtual void HidePopup(float time, Action onFinish = null) {
        // Returns without animating or calling onFinish when the component's GameObject compares
        // equal to null.
        if (base.gameObject == null) {
            return;
        }
        Vector3 targetScale = Vector3.zero;
        baseObject.transform.localScale = Vector3.one;
        // alpha and baseObject are deactivated only when the scale tween completes, after which
        // onFinish runs; the backdrop fade below starts at the same moment and uses the same
        // duration.
        HOTween.To(baseObject.transform, time, new TweenParms().Prop("localScale", targetScale).Ease(EaseType.EaseInBack).OnComplete(() => {
            alpha.SetActive(false);
            baseObject.SetActive(false);
            if (onFinish != null) {
                onFinish.Invoke();
            }
        }));
		
        if(alphaBkgr == null) {
            alphaBkgr = alpha.GetComponent<UnityEngine.UI.Image>();
        }
        Color alphaColor = alphaBkgr.color;
        alphaColor.a = 0.0f;

        HOTween.To(alphaBkgr, time, new TweenParms().Prop("color", alphaColor).Ease(EaseType.Linear));
    }

    #endregion

    void OnDestroy() {
    }
}
