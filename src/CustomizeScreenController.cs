/*
 * Runs the avatar customization screen. Initialize loads the background, takes the player's avatar
 * and reads its customize data twice: one copy kept for rollback, one edited as the player picks
 * items. The shared item list pulls rows, counts and cell setup from this class through callbacks.
 * Each tab's rows are built once from owned avatar items, grouped in the tab's category order,
 * sorted by Id, and cached until SetClearDataCache. Clicking an item applies the slot changes from
 * AvatarWearManager to the check marks, the working data and the avatar. Closing can prompt to
 * save; saving captures a thumbnail, whose callback uploads it and then puts the data on the
 * server. CloseMenu then goes to the photo booth or leaves the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using pellaNo;
using pellaNo.GameSystems;
using pellaNo.Rendering;

public class CustomizeScreenController : MonoBehaviour
{
    public CustomizationSceneController customizationSceneController;
    public ItemCategoryController itemCategoryController;
    public Material bgMaterial;
    public Image bgImage;
    public ItemCategoryContentListController contentListController;

    public GameObject buttonPrefab;//CustomizeContentButtonController用のController
    private Dictionary<int, CustomizeContentButtonController> buttonDic;
    
    private PlayerAvatarController playerAvatar;//主人公のアバターのController
    private Dictionary<string, object> originAvatarData;//変更する前の主人公のAvatarデータ
    private Dictionary<string, object> newAvatarData;//変更した主人公のAvatarデータ

    public GameObject customizeUI;
    public GameObject buttons;
    public GameObject tabParent;
    public Transform customizeAvatarPos;//アバターの位置

    /// <summary>
    /// Set when a close starts and cleared only when the server save fails. While true, further
    /// Done presses are ignored, and the thumbnail callback goes on to save the avatar data.
    /// </summary>
    private bool doClosingMenu =false;//メニューを閉じる処理中か
    /// <summary>
    /// Set by any item click that produces changes and never cleared by reselecting the original
    /// items, so the save prompt still appears after a revert.
    /// </summary>
    private bool everClothesChange = false;//着替えしたことがあるか
    private bool goToPhotoBooth =false;//フォトブースに行くか
    public PlayerThumbnailCapture playerThumbnailCapture;//キャップチャーのスクリプト
    public GreetingDialogController greetingDialogController;//ひとことの編集ダイアログ

    public GameObject photoboothButton;
    /// <summary>
    /// Row data per category tab type, including blank KwAvatarData entries (Id 0) used as padding;
    /// GetListData and GetListDataLength index into it by the current tab.
    /// </summary>
    private Dictionary<string, List<KwAvatarData>> dataDic;        
    public PlayerAvatarController PlayerAvatar
    {
        get
        {
            return playerAvatar;
        }
    }
    
    /// <summary>
    /// Has to run before the other members: it sets playerAvatar, newAvatarData and dataDic, which
    /// they read without null checks. CustomizationSceneController.Start calls it before showing
    /// either screen.
    /// </summary>
    public void Initialize()
    {
        doClosingMenu =false;
        everClothesChange = false;
        greetingDialogController.gameObject.SetActive(false);//挨拶文の変更ダイアログは一部最初消します

        // The texture arrives through a callback. Because the sprite rect is fixed at 1136×640
        // pixels, the texture must be at least that large.
        pellaNo.Manager.gtFileManager.LoadExternalTexture("BG", "ui_background_02",
             (texture) =>
             {
                 bgMaterial.mainTexture = texture;
                 // Kept so OnDestroy can destroy the loaded texture along with this screen.
                 textureCache = texture;
                 bgImage.sprite = Sprite.Create(texture, new Rect(0, 0, 1136, 640), Vector2.one * 0.5f);//sprite化して
             },
             null, ".jpg"
         );
        //主人公のアバターのデータをとります
        playerAvatar = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<PlayerAvatarController>();

        // Hides any emotion icon currently shown above the avatar during customization.
        playerAvatar.GetComponent<EmotionController>().PauseEmotion();

        //変更前のアバターデータは念のためとります
        originAvatarData = playerAvatar.GetAvatarCustomizeData();
        //今画面の一時使うアバターデータ
        newAvatarData = playerAvatar.GetAvatarCustomizeData();

        //ボタンのディクショナリーを作ります
        buttonDic = new Dictionary<int, CustomizeContentButtonController>();
        this.dataDic = new Dictionary<string, List<KwAvatarData>>();

        // The prefab and data callbacks are registered before itemCategoryController.Initialize,
        // which builds the content list and needs them.
        contentListController.SetButtonPrefab(buttonPrefab);

        InitializeItemCategoryController();
        //ListDataと生成方法を伝える
        contentListController.SetGetItemDataCallBack(GetListData);
        contentListController.SetGetItemDataLengthCallBack(GetListDataLength);
        contentListController.SetInitButtonCallback(InitButtonItem);
        // Before the tutorial flag is set, the banner is off and the photo booth button is hidden.
        if (gtVariableTable.GetValue("tutorial_end") == 0)
        {
            itemCategoryController.SetBannerView(false, false);
            photoboothButton.SetActive(false);
        }
        else
        {
            //フォトブースチュートリアル　ON
            itemCategoryController.SetBannerView(true, false);
            photoboothButton.SetActive(true);
        }
        itemCategoryController.SetContentGridSpace(false);
        itemCategoryController.transform.localScale = Vector3.one;
        itemCategoryController.Initialize();//コンテンツListを生成します
        contentListController.Initialize();
        itemCategoryController.SetOnClickCloseButtonCallBack(OnClickDoneButton);
        itemCategoryController.HideOtherItemTypeTab("avatar");

        // The capture result comes back through CapturePlayerThumbnailOver, which continues the
        // save flow.
        playerThumbnailCapture.SetCaptureOverCallback(CapturePlayerThumbnailOver);

        // The top HUD stays hidden until CloseScene's pre-scene-change action shows it again.
        HudController.GetInstance().HideTopHud();
    }

    void OnDestroy()
    {
        if (textureCache != null)
        {
            Destroy(textureCache);
        }
    }

    /// <summary>
    /// Static, so any caller can request it; the next GenerateContentProcess empties dataDic for
    /// every tab and then rebuilds only the tab it was asked for.
    /// </summary>
    public static void SetClearDataCache()
    {
        clearDataCache = true;
    }
    private static bool clearDataCache = false;

    private Texture2D textureCache;

    /// <summary>
    /// The avatar is turned off while it is moved and reset, then turned back on after the end of
    /// the frame.
    /// </summary>
    public IEnumerator HideSetUpAvatar()
    {
        playerAvatar.gameObject.SetActive(false);

        //初期状態にする
        SetDefaultPlayerAvatar();

        //3D内容の書き換えはwaitが必要
        yield return new WaitForEndOfFrame();
        playerAvatar.gameObject.SetActive(true);
    }

    //撮ったキャップチャー画像をサーバー上に保存
    public void CapturePlayerThumbnailOver(byte[] data)
    {
        //LoadingObj起動
        HudController.GetInstance().LoadingObj.SetActive(true);
        // On success, error or exception alike, the avatar data is saved next if a close is in
        // progress, so a failed thumbnail upload does not stop the save.
        AvatarService.GetInstance().SendPlayerThumbnail(data, (result) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            gtLogger.Log("SendPlayerThumbnail result:" + result);

            if (doClosingMenu)
            {
                //Desを保存
                SaveAvartarDataInServer();
            }
        }, (error) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            gtLogger.Log("PlayerThumbnail", "PlayerThumbnail error");

            //サーバに保存するのは失敗した場合も、Desを保存
            if (doClosingMenu)
            {
                SaveAvartarDataInServer();
            }
        }, (exception) => {

            //サーバに保存するのは失敗した場合も、Desを保存
            if (doClosingMenu)
            {
                SaveAvartarDataInServer();
            }

        }
        );
    }

    //キャップチャー内容の位置を設定
    public void SetDefaultPlayerAvatar()
    {
        // Moves the avatar under customizeAvatarPos, 90 units above the anchor, facing unflipped.
        playerAvatar.transform.SetParent(customizeAvatarPos);
        playerAvatar.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 90);
        FlashScene scene = this.GetPlayerAvatarScene();
        scene.flipX = false;
        scene.BroadcastMessage("RepositionShadow", SendMessageOptions.DontRequireReceiver);//向きが変わったので影の位置を再設定

        // Uses the inverse of the HUD's scale: a HUD localScale of (2, 2, 1) gives the avatar
        // (0.5, 0.5, 1).
        Vector3 parentScale = HudController.GetInstance().gameObject.transform.localScale;
        playerAvatar.gameObject.transform.localScale = new Vector3(1 / parentScale.x, 1 / parentScale.y, 1 / parentScale.z);

        playerThumbnailCapture.SetAvatarTransform(playerAvatar.gameObject.transform);
    }

    public void InitializeItemCategoryController()
    {
        contentListController.SetGenerateContentItemCallBack(CustomizeGenerateContentItem);
        contentListController.SetUpdateContentItemCallBack(CustomizeUpdateContentItem);

    }

    //リスト内のアイテムを更新
    public void CustomizeGenerateContentItem(ItemCategoryContentListController contentList, string itemType, string categoryTabType)
    {
        // Marks the category as updating; GenerateContentProcess clears the mark when it finishes.
        itemCategoryController.SetCategoryIsUpdating(true);

        GenerateContentProcess(contentList, itemType, categoryTabType);
    }

    /// <summary>
    /// Builds the rows for a tab when it is not cached, then hands them to the list. Example: the
    /// tab lists categories A then B, the player owns 12 (B), 5 (A) and 3 (B), and 4 items fit per
    /// line with the banner on. The rows are then 4 blanks, 5, 3, 12. Owned items whose category is
    /// not in the tab are dropped.
    /// </summary>
    private void GenerateContentProcess(ItemCategoryContentListController contentList, string itemType, string categoryTabType)
    {
        buttonDic.Clear();
        ItemCategoryTabTypeList categoryList = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categoryTabType);

        AvatarItemManager avatarItemMgr = PlayerItemManager.GetAvatarItemMgr();

        if (clearDataCache)
        {
            dataDic.Clear();
            clearDataCache = false;
        }
        if (!dataDic.ContainsKey(categoryTabType))
        {
            int listAlignment = contentListController.numberItemInLine;
            List<KwAvatarData> itemList = new List<KwAvatarData>();

            // With the banner shown, one full line of blank entries comes first to leave space for
            // it.
            if (itemCategoryController.IsToSetBannerAD())
            {
                for (int idx = 0; idx < listAlignment; idx++)
                {
                    itemList.Add(new KwAvatarData());
                }
            }

            Dictionary<string, List<KwAvatarData>> subCategoryDataList = new Dictionary<string, List<KwAvatarData>>();

            foreach (KeyValuePair<int, ItemBase> itemData in avatarItemMgr)
            {
                KwAvatarData avatarData = KwMasterData.GetAvatarDataById(itemData.Key);

                // The break after the first match puts each item in at most one category group.
                foreach (string itemCategory in categoryList)
                {
                    if (avatarData.Category != itemCategory)
                    {
                        continue;
                    }

                    //とあるitemを検査するのは、どのカテゴリーに属しているか
                    List<KwAvatarData> subCategoryList = null;
                    if (!subCategoryDataList.ContainsKey(itemCategory))
                    {
                        subCategoryList = new List<KwAvatarData>();
                        subCategoryDataList.Add(itemCategory, subCategoryList);
                    }
                    else
                    {
                        subCategoryList = subCategoryDataList[itemCategory];
                    }
                    //とあるitemを、リストに入れ
                    subCategoryList.Add(avatarData);

                    break;
                }
            }

            // Groups are appended in the tab's category order, not in the order the items were
            // found.
            foreach (string category in categoryList)
            {
                if (subCategoryDataList.ContainsKey(category))
                {
                    List<KwAvatarData> subCategoryList = subCategoryDataList[category];

                    // Ascending by Id.
                    subCategoryList.Sort((a, b) => (a.Id - b.Id));//ID順に並べます

                    foreach (KwAvatarData avatarData in subCategoryList)
                    {
                        itemList.Add(avatarData);
                    }

                    // For the "face" tab only, after each category's items it appends as many
                    // blank entries as GetListAlignmentExtraAdd returns for the current row count.
                    if (categoryTabType == "face")
                    {
                        int alignmentExtra = contentListController.GetListAlignmentExtraAdd(itemList.Count);

                        for (int idx = 0; idx < alignmentExtra; idx++)
                        {
                            itemList.Add(new KwAvatarData());
                        }
                    }
                }
            }

            // Cached from here on, so later visits to this tab skip the rebuild; changes in
            // ownership appear only after SetClearDataCache.
            dataDic.Add(categoryTabType, itemList);
        }


        List<KwAvatarData> tabItems = dataDic[categoryTabType];
        // InitListData does not read this list; the list controller pulls rows through
        // GetListDataLength and GetListData.
        this.InitListData(tabItems);

        if (itemCategoryController.IsToSetBannerAD())
        {
            itemCategoryController.SetBannerPos();
        }

        itemCategoryController.SetCategoryIsUpdating(false);
    }

    private void ClearDataDic()
    {
        if (dataDic != null)
        {
            dataDic.Clear();
        }
    }

    private void InitListData(List<KwAvatarData> lstItem)
    {
        contentListController.SetListData();
    }

    /// <summary>
    /// Both callbacks read the tab that itemCategoryController reports as current, which must
    /// already be in dataDic or the lookup throws.
    /// </summary>
    private int GetListDataLength()
    {
        return dataDic[itemCategoryController.GetNowCategoryTabType() ].Count;
    }

    private System.Object GetListData(int index)
    {
        return dataDic[itemCategoryController.GetNowCategoryTabType() ][ index];
    }

    //Avatarアイテムスロットに設定
    private void InitButtonItem(ItemCategoryContentButton button)
    {
        CustomizeContentButtonController avatarItemSlot = button as CustomizeContentButtonController;

        KwAvatarData avatarData = avatarItemSlot.GetItemData();
        if (avatarData == null)
        {
            return;
        }

        if (avatarData.Id == 0)
        {
            return;
        }
        
        button.SetItemBtnCallBack(OnClickItemButton);
        button.SetCheckMarkInvisible();
        if(newAvatarData.ContainsKey(avatarData.Category))
        {
            if (newAvatarData[avatarData.Category].ToString() != avatarData.Id.ToString())
            {
                button.UpdateChecked(false);
            }
            else
            {
                button.UpdateChecked(true);
            }
        }

    }

    // 表示中リストでアイテムのステーツの更新
    public void CustomizeUpdateContentItem(ItemCategoryContentListController contentList)
    {
        // Walks every descendant of the list, refreshing each cell's owned count and then its
        // check mark.
        foreach (Transform child in contentList.GetComponentsInChildren<Transform>())
        {
            if (transform == child)
            {
                continue;
            }

            CustomizeContentButtonController avatarSlot = child.gameObject.GetComponent<CustomizeContentButtonController>();

            if (avatarSlot != null)
            {
                avatarSlot.UpdateUI();
                KwAvatarData avatarData = avatarSlot.GetItemData();

                // Like InitButtonItem, padding and banner cells (Id 0) and categories missing from
                // newAvatarData are skipped.
                if (avatarData == null || avatarData.Id == 0 || !newAvatarData.ContainsKey(avatarData.Category))
                {
                    continue;
                }
                if (newAvatarData[avatarData.Category].ToString() != avatarData.Id.ToString())
                {
                    avatarSlot.UpdateChecked(false);
                }
                else
                {
                    avatarSlot.UpdateChecked(true);
                }
            }
        }

    }

    //商品の情報を手に入ります
    public int GetDisplayedCustomizeIndex(string category)
    {
        // Uses the first FlashScene that FindObjectOfType returns, not the avatar's own component,
        // and returns 0 when no slot has the category's name.
        FlashScene playerAvatarFlashScene = GameObject.FindObjectOfType<FlashScene>();

        foreach(SCustomizationSlot slot in playerAvatarFlashScene.GetSceneData().slots)
        {
            if(slot.name == category)
            {
                return slot.DisplayedCustomization;
            }
        }

        return 0;
    }

    //商品の情報をDictionary型に変換
    public Dictionary<string, int> GetDisplayedCustomizeIndexDic(string itemType, string categorytabType)
    {
        ItemCategoryTabTypeList tabTypeList = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categorytabType);
        if (tabTypeList == null)
        {
            return null;
        }

        Dictionary<string, int> displayedIndexes = new Dictionary<string, int>();

        FlashScene playerAvatarScene = GameObject.FindObjectOfType<FlashScene>();

        foreach (SCustomizationSlot slot in playerAvatarScene.GetSceneData().slots)
        {
            if(tabTypeList.Contains(slot.name))
            {
                displayedIndexes.Add(slot.name, slot.DisplayedCustomization);
            }
        }
        return displayedIndexes;
    }

    //リストの内容を更新
    public void OnClickItemButton(ItemCategoryContentButton contentButton)
    {
        KwAudioManager.GetInstance().PlayAudioByName("selection");

        KwAvatarData avatarData = (KwAvatarData)contentButton.GetItemObj();
        // The result maps each affected category to its new item Id and may contain several
        // categories, or none.
        Dictionary<string, object> change = AvatarWearManager.Instance.GetChangeAvatar(avatarData.Category, avatarData.Id, newAvatarData, true, false);

        if (change.Count > 0)
        {
            everClothesChange = true;
        }

        ItemCategoryContentButton button;

        int oldId = 0;
        int newId = 0;

        // Example: the working data holds 12 for a category and item 15 is clicked, so the change
        // is {category: 15}. Button 12 is unchecked, 15 is checked, then 15 is stored. The old
        // value must be read before this overwrite, and each key must already exist in
        // newAvatarData.
        foreach (KeyValuePair<string, object> pair in change)//新しい情報で更新
        {
            oldId = System.Convert.ToInt32(newAvatarData[pair.Key]);
            newId = System.Convert.ToInt32(pair.Value);

            button = contentListController.GetButton(oldId);
            if (button != null)
            {                    
                button.UpdateChecked(false);
            }

            button = contentListController.GetButton(newId);
            if (button != null)
            {
                button.UpdateChecked(true);
            }
            newAvatarData[pair.Key] = newId;
        }

        // The changes go to AvatarService first, then only the changed slots are reloaded onto the
        // avatar's scene.
        AvatarService.GetInstance().SetMinNeedAvatarData(change, newAvatarData);
        AvatarService.GetInstance().LoadAvatarData(GetPlayerAvatarScene(), change, true);

        itemCategoryController.UpdateItemExplain(avatarData.Name);
    }

    //カスタムシーンのメニューを閉めます
    public void OnClickDoneButton()
    {
        gtLogger.Log("Customize", "OnClickDoneButton");

        // A missing avatar is only logged; the close flow continues.
        if (playerAvatar == null)
        {
            gtLogger.Log("Customize", "SaveAvatarData,playerAvatar == null");
        }

        // The guard stays set until the server save fails, so repeated taps during a save do
        // nothing.
        if (doClosingMenu)
        {
            return;
        }

        doClosingMenu = true;
        // Without changes, nothing is sent to the server and the menu closes at once.
        if (everClothesChange)//着替えがあれば、閉じる前に保存するか聞く
        {
            KwAudioManager.GetInstance().PlayAudioByName("button_negative");
            //組み合わせの変更があれば、会話的に聞きます
            HudController.GetInstance().ShowYesNoModalDialog("確認",
               "このコーデにしますか？",
               OnClickSaveAvartar, null,
                OnClickDontSaveAvartar, "はい", "いいえ"
               );
        }
        else//つまりAvatarデータは変わってないので、サーバーに送りません
        {
            KwAudioManager.GetInstance().PlayAudioByName("button_positive");
            CloseMenu();
        }
    }

    //決めたコーデを保存する=OKの発言がきたとき
    private void OnClickSaveAvartar(object data)
    {
        //desファイルの作成
        playerAvatar.SaveAvatarData();

        //アバターサムネイルタイルを作成開始
        playerThumbnailCapture.ToTakePictute(KwGameManager.Instance.PlayerInfo.UId.ToString());//ユーザーIDは、複数番目のキャップチャー内容をサーバーして、名前と一致したところは更新する仕方となります

    }

    //決めたのコーデを保存しないでメニューを閉じます
    private void OnClickDontSaveAvartar(object data)
    {
        //Customize関連のメニューを閉める前の状態に戻ります
        AvatarService.GetInstance().LoadAvatarData(GetPlayerAvatarScene(), originAvatarData, false);
        CloseMenu();
    }

    //プレイヤーのアバターのFlashSceneを取得します
    private FlashScene GetPlayerAvatarScene()
    {
        return playerAvatar.GetComponent<FlashScene>();
    }

    //サーバー上にAvatarの情報を保存します
    private void SaveAvartarDataInServer()
    {
        gtLogger.Log("Customize", "call PutAvatarData");

        //LoadingObj起動
        HudController.GetInstance().LoadingObj.SetActive(true);
        AvatarService.GetInstance().PutAvatarData(playerAvatar.GetAvatarCustomizeData(), (avatarCustomizeData) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            gtLogger.Log("Customize", "PutAvatarData success");

            //ここでビヘイビアコンテナは、uidを持っていなければとても不思議なエラーが発生するので＝つまり入力しないと
            if (avatarCustomizeData.ContainsKey("uid"))
            {
                avatarCustomizeData.Remove("uid");
            }

            KwGameManager.GetInstance().PlayerInfo.avatarJson = JsonFx.JsonWriter.Serialize(avatarCustomizeData);

            foreach (object slotValue in avatarCustomizeData.Values)
            {
                // Each value is parsed as an int, so every slot value must be numeric; slots
                // holding 0 are skipped.
                int slotId = int.Parse(slotValue.ToString());
                if (slotId == 0) {
                    continue;
                }
                KwAvatarData avatarData = KwMasterData.GetAvatarDataById(slotId);//実際に入っているアイテムのデータが取得する

                pellaNo.Objects.gtSingleton<pellaNo.Manager.QuestDataManager>.Instance.GoalProgressCheck(gtHelpers.Hash("equip_item"), gtHelpers.Hash(avatarData.Category + "_" + avatarData.Id),0,0);//アバター装着のクエスト進捗をチェック
            }
            CloseMenu();
        }, (error) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            gtLogger.Log("Customize", "PutAvatarData error");
            HudController.GetInstance().ShowErrorMsgDialog(error);

            doClosingMenu = false;
        }, (exception) => {
            HudController.GetInstance().LoadingObj.SetActive(false);
            gtLogger.Log("Customize", "PutAvatarData Exception");
            HudController.GetInstance().ShowExceptionMsgDialog(exception);
            doClosingMenu = false;

        }, false
        );

        gtLogger.Log("Customize", "OnClickDoneButton Over");
    }

    //セリフを表示します
    public void OnClickOpenGreetingDialog()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        if (greetingDialogController.GetOriginText() == string.Empty)
        {
            HudController.GetInstance().LoadingObj.SetActive(true);
            KwUserDataService.GetInstance().GetGreetingMessage((resp) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);

                Dictionary<string, object> content = resp.Content as Dictionary<string, object>;
                if (content != null && content.ContainsKey("greeting") )
                {
                    greetingDialogController.SetOriginText(System.Convert.ToString(content["greeting"]));
                }

                gtLogger.Log("GetGreetingMessage OK");
                ShowGreetingDialog();
            }, (resp) =>
            {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowErrorMsgDialog(resp);
            }, (eContent) => {
                HudController.GetInstance().LoadingObj.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(eContent);
            }
            );
        }
        else//挨拶文を既に持っている場合
        {
            ShowGreetingDialog();
        }
    }

    public void ShowGreetingDialog()
    {
        greetingDialogController.gameObject.SetActive(true);
        greetingDialogController.StartShowAnimation(0.5f);
    }

    //メニュー項目の閉めます
    public void CloseMenu()
    {
        // The photo booth flag is consumed here, so the next close leaves the scene unless the
        // photo booth button is pressed again.
        if (goToPhotoBooth)
        {
            customizationSceneController.CustomizationToPhotobooth();
            goToPhotoBooth = false;
        }
        else
        {
            customizationSceneController.CloseScene();
        }
    }

    public void HideUI()
    {
        customizeUI.gameObject.SetActive(false);
        buttons.gameObject.SetActive(false);
    }

    public void ShowUI()//文字リスト(文、商品リスト)のUIを隠した状態からできるUIの状態に戻る
    {
        customizeUI.gameObject.SetActive(true);
        buttons.gameObject.SetActive(true);
    }

    //フォトブースに行くボタン
    public void OnClickToPhotoBooth()
    {
        goToPhotoBooth = true;
        OnClickDoneButton();
    }

    protected virtual void OnFadeOutComplete(pellaNo.gtEvent evnt)
    {
    }
}
