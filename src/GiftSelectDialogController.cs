/*
 * Runs a slide-up dialog where the player picks one owned avatar or interior item and sends it as
 * a gift to a receiver. Initialize wires data callbacks into the category and content-list
 * controllers, then slides the panel in. Switching tabs fetches the owned list once and builds a
 * per-tab list of ItemData, which the content list reads back through GetListData and
 * GetListDataLength. Selecting a button records selectedGiftItemData; Send opens a confirm popup
 * and, on OK, calls the server and updates the local giftable counts. Closing slides the panel out
 * and drops every fetched list and cached tab so the next opening fetches again.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;

public class GiftSelectDialogController : MonoBehaviour
{
    [SerializeField]
    private ItemCategoryContentListController contentListController;
    [SerializeField]
    private Button btnSend;
    [SerializeField]
    private GameObject alpha;
    /// <summary>
    /// Recorded from the category panel's local position in Awake; the show and hide tweens here
    /// move only the Y coordinate and never read it.
    /// </summary>
    public Vector3 defaultUIPosition;
    [SerializeField]
    private ItemCategoryController itemCategoryController;
    public GameObject buttonPrefab;
    private ItemData selectedGiftItemData;

    [SerializeField]
    private GameObject _giftConfirmPrefab;
    private SendGiftConfirmPopupController _giftConfirmPopupCtrl;

    /// <summary>
    /// Target of the gift, set by Initialize and sent unchanged with every SendGift call.
    /// </summary>
    private int _receiverId;
    /// <summary>
    /// Passed through to SendGift; Initialize defaults it to -1 when the caller omits it.
    /// </summary>
    private int _giftId;
    private Action _onSendGiftSucess;
    /// <summary>
    /// Built rows keyed by category tab type only, not by item type. An entry, once added, is
    /// reused until HideUI clears the dictionary.
    /// </summary>
    private Dictionary<string, List<ItemData>> cacheListAvatarItemData;
    /// <summary>
    /// Null means the closet has not been fetched since the last close; the tab handler fetches it
    /// on demand.
    /// </summary>
    private List<KwMyAvatarClosetData> avatarLst;
    private List<OwndInteriorData> interiorLst;

    private void Awake()
    {
        btnSend.onClick.AddListener(OnClickSendButton);
        defaultUIPosition = itemCategoryController.gameObject.transform.localPosition;
        cacheListAvatarItemData = new Dictionary<string, List<ItemData>>();
    }

    public void Initialize(int receiverId, Action onSendGiftSucess = null, int giftId = -1)
    {
        _receiverId = receiverId;
        _giftId = giftId;
        _onSendGiftSucess = onSendGiftSucess;
        selectedGiftItemData = null;
        // Replaces the serialized content list with the one the category controller owns, so every
        // later setter targets that instance.
        InitializeItemCategoryController();
        contentListController.SetButtonPrefab(buttonPrefab);
        contentListController.SetGetItemDataCallBack(GetListData);
        contentListController.SetGetItemDataLengthCallBack(GetListDataLength);
        contentListController.SetInitButtonCallback(InitButtonItem);
        itemCategoryController.SetBannerView(false, false);
        itemCategoryController.SetContentGridSpace(false);
        // The callbacks and banner settings are registered before the two Initialize calls so the
        // controllers have them when they start.
        itemCategoryController.Initialize();
        contentListController.Initialize();
        itemCategoryController.SetOnClickCloseButtonCallBack(OnClickClose);
        itemCategoryController.SetOnClickItemTypeTabCallBack(OnClickTab);
        ShowUI(0.3f);
    }

    public void InitializeItemCategoryController()
    {
        this.contentListController = itemCategoryController.GetContentListController();
        this.contentListController.SetGenerateContentItemCallBack(GiftSelectGenerateContentItem);
        this.contentListController.SetUpdateContentItemCallBack(GiftSelectUpdateContentItem);
    }

    private void OnClickSendButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        // Without a selection the sound still plays but nothing else happens.
        if (selectedGiftItemData != null)
        {
            // The confirm popup is created on first use under the HUD's gift parent and then
            // reused for every later send.
            if (_giftConfirmPopupCtrl == null)
            {
                GameObject prefabObj = CreateObject(_giftConfirmPrefab, HudController.GetInstance().sendGiftParent);
                _giftConfirmPopupCtrl = prefabObj.GetComponent<SendGiftConfirmPopupController>();
            }

            _giftConfirmPopupCtrl.ShowPopupWithData(selectedGiftItemData, delegate()
            {
                // Read when the player confirms, not when Send was pressed, and held in a local so
                // the server callbacks keep the same item.
                ItemData goods = selectedGiftItemData;
                if (goods.ItemType == "avatar" || goods.ItemType == "interior")
                {
                    itemCategoryController.UpdateItemExplain(goods.Name);	   
                }
	
                HudController.GetInstance().LoadingObj.SetActive(true);
	
                // Sends a quantity of 1. The three delegates handle success, a server error
                // response and an exception, and each one hides the loading overlay first.
                KwSystemManager.Instance.SendGift(_receiverId, goods.ItemType, goods.ID, 1, _giftId, delegate
                                                  {
                    HudController.GetInstance().LoadingObj.SetActive(false);
					
                    HudController.GetInstance().ShowModalDialog("ギフトを送る", "ギフトを送りました！", null, null, "はい");
		
                    // Only avatar items get their owned count lowered in the player's item
                    // manager; interiors just get the giftable count lowered below.
                    if (goods.ItemType == "avatar")
                    {	
                        PlayerItemManager.GetAvatarItemMgr().ChangeItemCount(goods.ID, -1);
                    }
		
                    // Decrements the shared ItemData object, so the cached tab list shows the new
                    // count without being rebuilt.
                    goods.giftAbleQuantity--;
                    if (selectedGiftItemData != null)
                    {
                        var button = contentListController.GetButton(selectedGiftItemData.ID) as GiftSelectContentButtonController;
                        if (button != null)
                        {
                            button.UpdateUI();
                        }

                        // When the last giftable copy is sent, the highlight and the selection are
                        // cleared, so Send does nothing until another item is picked.
                        if (goods.giftAbleQuantity <= 0)
                        {
                            if (button != null)
                            {
                                button.SetNewSelectedState(false);
                            }
                            selectedGiftItemData = null;
                        }
                    }

                    if (_onSendGiftSucess != null)
                    {
                        _onSendGiftSucess();
                    }
                },
                                                  delegate(KwServerResponse err)
                                                  {
                    HudController.GetInstance().LoadingObj.SetActive(false);
					
                    HudController.GetInstance().ShowErrorMsgDialog(err);
                },
                delegate(Exception e)
                                                  {
                    HudController.GetInstance().LoadingObj.SetActive(false);
					
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
            });
        }
    }

    public void OnClickTab(string itemType)
    {	
        itemCategoryController.ChangeItemType(itemType);
    }

    /// <summary>
    /// Called with the button itself as itemObj; the cast below throws if it is not a
    /// GiftSelectContentButtonController.
    /// </summary>
    public void OnClickItemButton(System.Object itemObj)
    {
        KwAudioManager.GetInstance().PlayAudioByName("selection");

        GiftSelectContentButtonController prevBtn;
        // The previous highlight is removed before the new item is checked, so a refused pick
        // still clears the old button's highlight.
        if (selectedGiftItemData != null)
        {
            prevBtn = contentListController.GetButton(selectedGiftItemData.ID) as
                GiftSelectContentButtonController;
            if (prevBtn != null)
            {
                prevBtn.SetNewSelectedState(false);
            }
        }

        GiftSelectContentButtonController btnScript = (GiftSelectContentButtonController)itemObj;
        ItemData itemData = btnScript.GetGoods();
        // Items with zero or negative giftable quantity show a notice and are not selected.
        if (itemData.giftAbleQuantity <= 0)
        {
            HudController.GetInstance().ShowModalDialog("確認", "このアイテムはギフトできません", null, null, "はい");
            return;
        }
        btnScript.SetNewSelectedState(true);
        selectedGiftItemData = itemData;
        if (selectedGiftItemData.ItemType == "avatar" || selectedGiftItemData.ItemType == "interior")
        {
            itemCategoryController.UpdateItemExplain(selectedGiftItemData.Name);
        }
    }

    public void OnClickClose()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HideUI(0.5f);
    }
    
    /// <summary>
    /// Content-generation callback that the category controller calls when the tab changes. Any
    /// item type other than "avatar" is handled as interior.
    /// </summary>
    public void GiftSelectGenerateContentItem(ItemCategoryContentListController contentList, string itemType,
                                              string categoryTabType)
    {
        // A tab change always drops the current selection.
        selectedGiftItemData = null;
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        if (itemType == "avatar")
        {
            // The first request fetches the avatar closet with an empty filter string; later calls
            // build directly from the stored list.
            if (avatarLst == null)
            {
                HudController.GetInstance().LoadingObj.SetActive(true);
                KwSystemManager.Instance.GetAvatarCloset(string.Empty, delegate(List<KwMyAvatarClosetData> lst) {
                    avatarLst = lst;
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    GenerateItemByItemCache(itemType, categoryTabType);
                },
                                                         delegate(KwServerResponse response) {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowErrorMsgDialog(response);
                },
                delegate(Exception e) {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowExceptionMsgDialog(e);
                });
            }
            else
            {
                GenerateItemByItemCache(itemType, categoryTabType);
            }
        }
        else
        {
            if (interiorLst == null)
            {
                HudController.GetInstance().LoadingObj.SetActive(true);
                RoomService.GetInstance().GetOwnedInteriorData(delegate(List<OwndInteriorData> obj)                                                {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    interiorLst = obj;
                    GenerateItemByItemCache(itemType, categoryTabType);
                },
                                                               delegate() {
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    HudController.GetInstance().ShowModalDialog(
                        "Error", "所持しているインテリアの取得に失敗しました"
                        , null, null
                        , "はい");	
                });
            }
            else
            {
                GenerateItemByItemCache(itemType, categoryTabType);
            }
        }		
    }

    /// <summary>
    /// Builds, or takes from cache, the row list for one tab and hands it to the content list. Each
    /// owned item is placed in the bucket of the first tab type in typeList that equals its
    /// master-data Category. Items that match no tab type are dropped. Buckets are then joined in
    /// typeList order, each sorted by ascending id. Example: typeList [hair, face] with owned ids
    /// 30 (face), 20 (hair) and 10 (face) gives [20, 10, 30].
    /// </summary>
    private void GenerateItemByItemCache(string itemType, string categoryTabType)
    {
        var typeList = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categoryTabType);
        // Guards against being called before the matching owned list has loaded.
        if (itemType == "avatar" ? avatarLst == null : interiorLst == null)
        {
            return;
        }

        // Marks the category panel as updating; the flag is cleared after the list data is set.
        itemCategoryController.SetCategoryIsUpdating(true);
        List<ItemData> listItem;
        if (cacheListAvatarItemData.ContainsKey(categoryTabType))
        {
            listItem = cacheListAvatarItemData[categoryTabType];
        }
        else
        {
            listItem = new List<ItemData>();
            List<ItemData> lstItemShort;
            var itemShortDict = new Dictionary<string, List<ItemData>>();
            if (itemType == "avatar")
            {
                for (int i = 0; i < avatarLst.Count; i++)
                {
                    KwMyAvatarClosetData avatarModel = avatarLst[i];
                    foreach (var closetData in typeList)
                    {
                        KwItemData itemData = KwMasterData.GetItemDataById(itemType, avatarModel.Id);
                        if (itemData.Category == closetData)
                        {
                            if (!itemShortDict.ContainsKey(closetData))
                            {
                                lstItemShort = new List<ItemData>();
                                itemShortDict.Add(closetData, lstItemShort);
                            }
                            else
                            {
                                lstItemShort = itemShortDict[closetData];
                            }
					
                            // The owned list index i is stored in the row along with the owned and
                            // giftable quantities.
                            ItemData goods = new ItemData(itemData.Id, itemData.Name, itemType, closetData, i, 
                                                          avatarModel.Quantity, avatarModel.GiftAbleQuatity);
                            lstItemShort.Add(goods);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < interiorLst.Count; i++)
                {
                    OwndInteriorData owndInteriorData = interiorLst[i];
                    foreach (var closetData in typeList)
                    {
                        var interiorData = KwMasterData.GetItemDataById(itemType, owndInteriorData.id);
                        if (interiorData.Category == closetData)
                        {
                            if (!itemShortDict.ContainsKey(closetData))
                            {
                                lstItemShort = new List<ItemData>();
                                itemShortDict.Add(closetData, lstItemShort);
                            }
                            else
                            {
                                lstItemShort = itemShortDict[closetData];
                            }
					
                            ItemData goods = new ItemData(interiorData.Id, interiorData.Name, itemType, 
                                                          closetData, i, 
                                                          owndInteriorData.quantity, owndInteriorData.giftable_quantity);
					
                            lstItemShort.Add(goods);
                            break;
                        }
                    }
                }
            }
			
            foreach (var closetData in typeList)
            {
                if (itemShortDict.ContainsKey(closetData))
                {
                    List<ItemData> data = itemShortDict[closetData];
                    data.Sort(delegate(ItemData a, ItemData b)
                              {
                        return a.id - b.id;
                    });
                    foreach (ItemData goods in data)
                    {
                        listItem.Add(goods);
                    }
				
                    // On the face tab, blank ItemData rows are appended after each bucket, in the
                    // amount the list controller requests for the current count, to pad the grid
                    // alignment. InitButtonItem skips these rows because their ID is 0.
                    if (categoryTabType == "face")
                    {
                        var addCount = contentListController.GetListAlignmentExtraAdd(listItem.Count);
                        for (int i = 0; i < addCount; i++)
                        {
                            listItem.Add(new ItemData());
                        }
                    }
                }
            }
            // The entry must exist before InitListData, because the data callbacks read the cache
            // by the current tab type rather than taking the list as an argument.
            if (!cacheListAvatarItemData.ContainsKey(categoryTabType))
            {
                cacheListAvatarItemData.Add(categoryTabType, listItem);
            }
        }

        InitListData(listItem);
        itemCategoryController.SetCategoryIsUpdating(false);
    }

    private void InitListData(List<ItemData> lstItem)
    {
        // The content list takes its rows through GetListData and GetListDataLength, so the passed
        // list is not forwarded here.
        contentListController.SetListData();	
    }

    private int GetListDataLength()
    {
        // Throws KeyNotFoundException if the current tab has not been built yet. This relies on
        // GetNowCategoryTabType matching the key used in GenerateItemByItemCache.
        return cacheListAvatarItemData[itemCategoryController.GetNowCategoryTabType()].Count;
    }

    private object GetListData(int index)
    {
        return cacheListAvatarItemData[itemCategoryController.GetNowCategoryTabType()][index]; 
    }

    /// <summary>
    /// Per-button setup callback. Null rows and ID 0 padding rows get no click handler and no
    /// selection state.
    /// </summary>
    private void InitButtonItem(ItemCategoryContentButton button)
    {
        var btnGiftSelect = button as GiftSelectContentButtonController;
        ItemData buttonData = btnGiftSelect.GetGoods();
        if (buttonData == null)
        {
            return;
        }
        if (buttonData.ID == 0)
        {
            return;
        }

        btnGiftSelect.SetItemBtnCallBack(OnClickItemButton);
        // Resets the highlight first, then restores it only for the selected item's ID, so a
        // rebuilt list keeps the player's choice visible.
        btnGiftSelect.SetNewSelectedState(false);
        if (selectedGiftItemData != null && selectedGiftItemData.ID == buttonData.ID)
        {
            itemCategoryController.UpdateItemExplain(buttonData.Name);
            btnGiftSelect.SetNewSelectedState(true);
        }
    }

    /// <summary>
    /// Refreshes every gift button under the content list. The check skips this controller's own
    /// transform, which GetComponentsInChildren can return along with the children.
    /// </summary>
    public void GiftSelectUpdateContentItem(ItemCategoryContentListController contentList)
    {
        foreach (Transform child in contentList.GetComponentsInChildren<Transform>())
        {
            if (transform == child)
            {
                continue;
            }

            var childScript = child.gameObject.GetComponent<GiftSelectContentButtonController>();
            if (childScript != null)
            {
                childScript.UpdateUI();
            }
        }
    }

    #region tween
    public void HideUI(float time = 1f)
    {
        // Snaps Y to the shown position of 0 before tweening down to -800, so the slide always
        // starts from the same place.
        itemCategoryController.transform.localPosition = new Vector3(
            itemCategoryController.transform.localPosition.x, 0f,
            itemCategoryController.transform.localPosition.z);
		
        var targetPos = new Vector3(itemCategoryController.transform.localPosition.x
                                    , -800f
                                    , itemCategoryController.transform.localPosition.z);	
		
        HOTween.To(itemCategoryController.transform, time, new TweenParms().Prop("localPosition", targetPos).
		           Ease(EaseType.EaseOutBack).OnComplete(delegate
		                                                 {
            // Cleanup waits for the tween to finish. Clearing both lists and the cache forces a
            // fresh fetch and rebuild on the next show.
            alpha.SetActive(false);
            cacheListAvatarItemData.Clear();
            if (avatarLst != null)
            {
                avatarLst.Clear();
                avatarLst = null;
            }
            if (interiorLst != null)
            {
                interiorLst.Clear();
                interiorLst = null;
            }
        }));
    }

    public void ShowUI(float time = 1f)
    {
        // The overlay is turned on at once, while the panel starts at Y -800 and rises to 0. X and
        // Z are kept.
        alpha.SetActive(true);
	
        var targetPos = new Vector3(itemCategoryController.transform.localPosition.x, 0f,
                                    itemCategoryController.transform.localPosition.z);
	
        itemCategoryController.transform.localPosition = new Vector3(
            itemCategoryController.transform.localPosition.x, -800f,
            itemCategoryController.transform.localPosition.z);
	
        HOTween.To(itemCategoryController.transform, time, new TweenParms().Prop("localPosition", targetPos).
		           Ease(EaseType.EaseInBack).OnComplete(delegate
		                                                  {
        }));
    }
    #endregion

    #region unity event

    private GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        GameObject prefabObj = (GameObject)Instantiate(prefab);
        // SetParent with one argument keeps world scale, so local scale is reset to 1 to match the
        // new parent.
        prefabObj.transform.SetParent(parent.transform);
        prefabObj.transform.localScale = Vector3.one;
        return prefabObj;
    }

    void OnDestroy()
    {
        // Removes the listener added in Awake.
        btnSend.onClick.RemoveListener(OnClickSendButton);
    }
    #endregion
}	
