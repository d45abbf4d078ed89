/*
 * Shows a paged list of the player's gifts and lets them receive one gift, receive every
 * unreceived gift on the current page, or send a gift back. Initialize resets state and, after the
 * open animation, fetches the full gift list once. Paging then slices that cached list locally
 * through GetDataOfPage, which also records the inclusive fromIndex/toIndex window that the
 * receive, lookup and receive-all code later reads. Successful server calls mark the local entries
 * "finished" and credit avatar items or currency directly, so the list updates without a refetch.
 * Child popups are created from prefabs on first use and then reused until they are closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GiftBoxDialogController : PopupBase
{

    /// <summary>
    /// GetDataOfPage and UpdatePageInfo both use this value plus one, so each page holds 10 gifts.
    /// </summary>
    private const int MAX_ITEM_PER_PAGE = 9;

    [SerializeField]
    private GiftBoxContentListController giftBoxContentListController;
    [SerializeField]
    private GameObject popupParent;
    [SerializeField]
    private GameObject popupReceivedPrefab;
    [SerializeField]
    private GameObject popupMultiReceivedConfirmPrefab;
    [SerializeField]
    private GameObject popupMultiReceivedPrefab;
    [SerializeField]
    private Button prePageButton;
    [SerializeField]
    private Button nextPageButton;
    [SerializeField]
    private Text pageText;
    [SerializeField]
    private GiftBoxButtonView recvAllButtonView;

    /// <summary>
    /// Zero-based index of the page being shown; UpdatePageInfo receives it plus one.
    /// </summary>
    private int iCurrentpage = 0;
    /// <summary>
    /// Set from the list size in UpdatePageInfo; it is 0 when the list is empty.
    /// </summary>
    private int totalPages = 1;
    /// <summary>
    /// Inclusive bounds into lstGiftData of the page last sliced by GetDataOfPage; the receive,
    /// lookup and receive-all code reads these rather than recomputing them.
    /// </summary>
    private int fromIndex = 0;
    private int toIndex = 0;
    /// <summary>
    /// Drives the receive-all button's state through SetAllReceiveButtonView.
    /// </summary>
    private bool isAllGiftReceived = false;
    private GiftReceivedPopupController receivedPopupCtrl;
    private GiftMultiReceivedConfirmController multiReceivedConfirmPopupCtrl;
    private GiftMultiReceivedPopupController multiReceivedPopupCtrl;
    private Action _onClickClose = null;
    /// <summary>
    /// Full gift list from the server, cached until the next GetGiftDataOfPage call.
    /// </summary>
    private List<KwGiftData> lstGiftData;

    /// <summary>
    /// Called both on open and on close, so the receive-all button is reset before the next fetch;
    /// the page index set here is replaced with 0 when the data arrives.
    /// </summary>
    void ResetData()
    {
        iCurrentpage = 1;
        isAllGiftReceived = false;
        totalPages = 1;
        SetAllReceiveButtonView();
    }

    public void Initialize(Action onClickClose = null)
    {
        ResetData();
        _onClickClose = onClickClose;
        // The fetch waits until the 0.3 s open animation has finished.
        ShowPopup(0.3f, () => {
            GetGiftDataOfPage();
        });
    }

    /// <summary>
    /// Requests the whole list in one call; each of the three callbacks hides the loading overlay,
    /// and only the success path replaces the cache and redraws page 0.
    /// </summary>
    private void GetGiftDataOfPage()
    {
        // Show dialog loading
        HudController.GetInstance().LoadingObj.SetActive(true);

        KwSystemManager.Instance.GetListGiftData((int totalItem, List<KwGiftData> lst) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            lstGiftData = lst;
            iCurrentpage = 0;
            UpdateUI(iCurrentpage);

            // This must come after UpdateUI, which always clears isAllGiftReceived; with no gifts
            // the button is switched to its received state instead.
            if (totalItem == 0)
            {
                isAllGiftReceived = true;
                SetAllReceiveButtonView();
            }
        },
        (KwServerResponse err) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowErrorMsgDialog(err);
        },
        (Exception e) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    /// <summary>
    /// Hands the list this dialog's receive and send-back handlers, so each row calls back with
    /// itself.
    /// </summary>
    void UpdateListData(List<KwGiftData> lst)
    {
        giftBoxContentListController.Initialize(lst, OnClickReceiveButton, OnClickSendBackButton);
    }

    /// <summary>
    /// UpdateUI clears the receive-all flag, so callers that want it set must set it afterwards.
    /// </summary>
    void UpdateUI(int page)
    {
        UpdateListData(GetDataOfPage(page));
        UpdatePageInfo(page + 1);
        isAllGiftReceived = false;
        SetAllReceiveButtonView();
    }

    /// <summary>
    /// Slices the cached list and, as a side effect, stores the window in fromIndex/toIndex. Page 1
    /// gives 10..19; with 25 gifts, page 2 gives 20..29, clamped to 20..24. With an empty list
    /// toIndex becomes -1 and an empty list is returned.
    /// </summary>
    private List<KwGiftData> GetDataOfPage(int page)
    {
        fromIndex = page * (MAX_ITEM_PER_PAGE + 1);
        toIndex = ((page + 1) * MAX_ITEM_PER_PAGE) + page;
        if (toIndex > (lstGiftData.Count - 1))
        {
            toIndex = (lstGiftData.Count - 1);
        }

        List<KwGiftData> lst = new List<KwGiftData>();
        for (int i = fromIndex; i <= toIndex; i++)
        {
            KwGiftData item = lstGiftData[i];
            lst.Add(item);
        }
        return lst;
    }

    /// <summary>
    /// Takes a 1-based page number. Total pages is the gift count divided by 10, rounded up: 25
    /// gifts give 2 remainder 5, so 3 pages. A page beyond the total is clamped for display. With 0
    /// gifts the text reads "0/0" and both page buttons are hidden.
    /// </summary>
    private void UpdatePageInfo(int page)
    {
        int totalGift = lstGiftData.Count;
        int resultPage = totalGift / (MAX_ITEM_PER_PAGE + 1);
        int remainderPage = totalGift % (MAX_ITEM_PER_PAGE + 1);
        totalPages = resultPage;
        if (remainderPage > 0)
        {
            totalPages = totalPages + 1;
        }

        if (page > totalPages)
        {
            page = totalPages;
        }

        pageText.text = page + "/" + totalPages;

        // The previous button is shown only past page 1, and the next button only before the last
        // page.
        if (page <= 1)
        {
            prePageButton.gameObject.SetActive(false);
        }
        else
        {
            prePageButton.gameObject.SetActive(true);
        }

        if (page >= totalPages)
        {
            nextPageButton.gameObject.SetActive(false);
        }
        else
        {
            nextPageButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Re-slices the current page, which refreshes fromIndex/toIndex, and reports whether every
    /// gift on it has status "finished"; an empty page counts as all received.
    /// </summary>
    public bool CheckPageGiftAllRecv()
    {
        var data = GetDataOfPage(iCurrentpage);
        foreach (var item in data)
        {
            if (item.Status != "finished")
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Searches only the current window fromIndex..toIndex for a gift whose Id equals the argument,
    /// and returns null if that gift is not on the page.
    /// </summary>
    private KwGiftData GetItemByGiftId(int index)
    {
        KwGiftData item = null;
        for (int i = fromIndex; i <= toIndex; i++)
        {
            KwGiftData giftItem = lstGiftData[i];
            if (giftItem.Id == index)
            {
                item = giftItem;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// Sends one gift Id to the server; on success it updates the cached entry, credits the player
    /// locally and shows the single-gift popup.
    /// </summary>
    void OnClickReceiveButton(GiftBoxItemController item)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // Show dialog loading
        HudController.GetInstance().LoadingObj.SetActive(true);
        KwSystemManager.Instance.ReceiveGift(item.giftData.Id.ToString(), () =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            // The status change is made on the entry found in lstGiftData, which later page slices
            // and the receive-all loop read.
            KwGiftData giftItem = GetItemByGiftId(item.giftData.Id);
            if (giftItem == null)
            {
                Debug.Log("error null");
            }
            else
            {
                giftItem.Status = "finished";
                item.giftData = giftItem;
                // Avatar gifts raise the owned item count; currency gifts add Quantity to the
                // stored amount, so 100 held plus 50 gives 150. Other types are marked received
                // without a local credit.
                if (giftItem.Type == "avatar")
                {
                    PlayerItemManager.GetItemMgr(giftItem.Type).ChangeItemCount(giftItem.ItemId, giftItem.Quantity);
                }
                else if (ItemType.IsGameCurrency(giftItem.Type))
                {
                    KwGameManager.Instance.SetPlayerAmount(giftItem.Type, KwGameManager.Instance.GetPlayerAmount(giftItem.Type) + giftItem.Quantity);
                }
            }
            // The row's button is marked received even when the lookup returned null.
            item.UpdateReceiveButton(true);
            // When this was the last unreceived gift on the page, the receive-all button switches
            // to its received state.
            if (CheckPageGiftAllRecv())
            {
                isAllGiftReceived = true;
                SetAllReceiveButtonView();
            }
            ShowPopupReceived(item.giftData);
        },
        (KwServerResponse err) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowErrorMsgDialog(err);
        },
        (Exception e) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        });
    }

    [SerializeField]
    GameObject _sendGiftPrefab;
    private GiftSelectDialogController _giftSendCtrl = null;

    /// <summary>
    /// Builds the send dialog on first use and reuses it until its completion callback destroys it.
    /// </summary>
    void OnClickSendBackButton(GiftBoxItemController item)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        if (_giftSendCtrl == null)
        {
            if (HudController.GetInstance().sendGiftParent == null)
                HudController.GetInstance().sendGiftParent = GameObject.Find("GiftSendController");
            var obj = CreateObject(_sendGiftPrefab, HudController.GetInstance().sendGiftParent);
            var rect = obj.GetComponent<RectTransform>();
            // Zero offsets stretch the dialog to its parent's edges.
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;

            _giftSendCtrl = obj.GetComponent<GiftSelectDialogController>();
        }

        // The completion callback marks the row as sent back and hides the dialog over 0.3 s.
        // After the same delay it destroys the dialog and clears the field, so the next click
        // builds a new one.
        _giftSendCtrl.Initialize(item.giftData.From, () => {
            item.UpdateSendBackButton(true);
            _giftSendCtrl.HideUI(0.3f);
            StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f, () => {
                Destroy(_giftSendCtrl.gameObject);
                _giftSendCtrl = null;
            }));
        }, item.giftData.Id);
    }

    /// <summary>
    /// Resets state first. After the 0.3 s hide it clears the rows, destroys the child popups,
    /// refreshes the HUD notice and finally runs the caller's close action.
    /// </summary>
    public void OnClickCloseButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        ResetData();
        HidePopup(0.3f, () =>
           {
               giftBoxContentListController.ClearData();
               if (receivedPopupCtrl != null)
               {
                   Destroy(receivedPopupCtrl.gameObject);
               }
               receivedPopupCtrl = null;
               if (multiReceivedConfirmPopupCtrl != null)
               {
                   Destroy(multiReceivedConfirmPopupCtrl);
               }
               multiReceivedConfirmPopupCtrl = null;
               HudController.GetInstance().topHudController.UpdateNotice();
               
               if (_giftSendCtrl != null)
                   Destroy(_giftSendCtrl.gameObject);
               _giftSendCtrl = null;

               if (_onClickClose != null)
               {
                   _onClickClose();
               }
           });
    }

    /// <summary>
    /// Collects the unreceived gifts in the current window into a space-separated Id string, so Ids
    /// 5 and 7 give "5 7", and asks for confirmation with their count.
    /// </summary>
    public void OnClickReceiveAllGift()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        
        int totalGiftNotReceived = 0;
        string giftIds = string.Empty;
        for (int i = fromIndex; i <= toIndex; i++)
        {
            var giftItem = lstGiftData[i];
            if (!giftItem.Status.Equals("finished"))
            {
                totalGiftNotReceived++;
                giftIds += giftItem.Id + " ";
            }
        }
        // Drops the trailing separator added after the last Id.
        giftIds = giftIds.TrimEnd(' ');
        ShowPopupMultiConfirmReceived(totalGiftNotReceived, giftIds);
    }

    /// <summary>
    /// Steps back one page, never below 0, and redraws.
    /// </summary>
    public void OnClickPrePageButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        if (iCurrentpage > 0)
        {
            iCurrentpage--;
        }

        UpdateUI(iCurrentpage);
    }

    /// <summary>
    /// Steps forward while the index is below totalPages, then redraws.
    /// </summary>
    public void OnClickNextPageButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        if (iCurrentpage < totalPages)
        {
            iCurrentpage++;
        }

        UpdateUI(iCurrentpage);
    }

    /// <summary>
    /// Creates the single-gift popup once and reuses it; SetData refills and shows it.
    /// </summary>
    void ShowPopupReceived(KwGiftData data)
    {
        if (receivedPopupCtrl == null)
        {
            var prefab = HudController.GetInstance().CreateObject(popupReceivedPrefab, popupParent, Vector3.zero);
            receivedPopupCtrl = prefab.GetComponent<GiftReceivedPopupController>();
        }
        receivedPopupCtrl.SetData(data);
    }

    /// <summary>
    /// The confirmation text states the count. On OK the joined Ids go to the server in one
    /// request; the cancel action does nothing.
    /// </summary>
    void ShowPopupMultiConfirmReceived(int total, string giftIds)
    {
        if (multiReceivedConfirmPopupCtrl == null)
        {
            var prefab = HudController.GetInstance().CreateObject(popupMultiReceivedConfirmPrefab, popupParent, Vector3.zero);
            multiReceivedConfirmPopupCtrl = prefab.GetComponent<GiftMultiReceivedConfirmController>();
        }

        string strContent = total + " 件のギフトを受け取ります。\nよろしいですか？";
        multiReceivedConfirmPopupCtrl.SetData(strContent, () =>
        {
            // Show dialog loading
            HudController.GetInstance().LoadingObj.SetActive(true);

            KwSystemManager.Instance.ReceiveGift(giftIds, () =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                // The flag is set before the refresh below, which calls UpdateListData rather than
                // UpdateUI so that the flag is not cleared again.
                isAllGiftReceived = true;
                SetAllReceiveButtonView();
                // Marks and credits only the entries still unreceived in the current window,
                // skipping finished ones so nothing is credited twice.
                for (int i = fromIndex; i <= toIndex; i++)
                {
                    KwGiftData item = lstGiftData[i];
                    if (item.Status == "finished")
                    {
                        continue;
                    }
                    item.Status = "finished";
                    if (item.Type == "avatar")
                    {
                        PlayerItemManager.GetItemMgr(item.Type).ChangeItemCount(item.ItemId, item.Quantity);
                    }
                    else if (ItemType.IsGameCurrency(item.Type))
                    {
                        KwGameManager.Instance.SetPlayerAmount(item.Type, KwGameManager.Instance.GetPlayerAmount(item.Type) + item.Quantity);
                    }
                }
                UpdateListData(GetDataOfPage(iCurrentpage));
                // Reports the count captured when confirmation was requested.
                ShowPopupMultiReceived(total);
            },
            (KwServerResponse err) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowErrorMsgDialog(err);
            },
            (Exception e) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(e);
            });
        }, () =>
        {
           
        });

    }

    /// <summary>
    /// Created on demand; its OK action destroys it and clears the field, so each batch receive
    /// builds a fresh popup.
    /// </summary>
    void ShowPopupMultiReceived(int total)
    {
        if (multiReceivedPopupCtrl == null)
        {
            var prefab = HudController.GetInstance().CreateObject(popupMultiReceivedPrefab, popupParent, Vector3.zero);
            multiReceivedPopupCtrl = prefab.GetComponent<GiftMultiReceivedPopupController>();
        }

        string strContent = total + " 件のギフトを受け取りました";
        multiReceivedPopupCtrl.SetData(strContent, () =>
        {
            Destroy(multiReceivedPopupCtrl.gameObject);
            multiReceivedPopupCtrl = null;
        });
    }

    /// <summary>
    /// Passes the flag, a label for the current state and a number specific to that state to the
    /// button view.
    /// </summary>
    void SetAllReceiveButtonView()
    {
        if (isAllGiftReceived)
        {
            recvAllButtonView.SetButtonView(isAllGiftReceived, "全て受け取り済み", 138);
        }
        else
        {
            recvAllButtonView.SetButtonView(isAllGiftReceived, "全て受け取る", 183);
        }
    }

    /// <summary>
    /// SetParent keeps the world transform by default, which can change the local scale, so the
    /// scale is reset to one after parenting.
    /// </summary>
    GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        GameObject newObj = UnityEngine.Object.Instantiate(prefab);
        newObj.transform.SetParent(parent.transform);
        newObj.transform.localScale = Vector3.one;
        return newObj;
    }
}
