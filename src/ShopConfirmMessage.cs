/*
 * Shows a purchase confirmation popup for the shop, either for one item or for a whole cart, and
 * carries the purchase through to the server. Initialize sets the message type and order list,
 * then lays out the popup, calculates the price and fills either the single-item view or the cart
 * list. OnClickYes checks the balances: with enough money it calls BuyGoods; otherwise it offers a
 * cash-for-diamond exchange or a diamond purchase. BuyGoods sends the order and, on success,
 * updates the player's cash and diamonds, reports quest progress, shows a completion dialog and
 * clears the bought selection on the shop screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using pellaNo.Manager;
using pellaNo.Objects;

public class ShopConfirmMessage : PopupBase
{
    // 購入する商品のリスト。
    ShopOrderList orderList;

    // このオーダリストをもとに計算する所要ダイヤ・所要定期課金。
    int needDiamond;
    int needCash;
    /// <summary>
    /// Diamonds needed to make up a cash shortfall; it is set only in OnClickYes, when cash is
    /// lacking.
    /// </summary>
    int needExchangeDiamond;

    // 購入する商品の種類
    // My: アイテムの購入かカートの購入かを判断する
    ShopConfirmMsgType msgType;

    // マスターデータマネージャへの参照。商品を取りにマネージャのメソッドを使う。
    AllGoodsDicBase goodsManager;

    //計算上の価格
    ShopOrderPrice price;

    //ShoPccreencontrollerの参照
    [SerializeField]
    ShopScreenController shopScreenController;

    ///以下１つの商品を買うのに使われる

    //背景
    [SerializeField]
    RectTransform bgRect;

    //キャンセルボタン
    [SerializeField]
    RectTransform noButton;

    //決定ボタン
    [SerializeField]
    RectTransform yesButton;

    //決定ボタンのテキスト
    [SerializeField]
    Text yesButtonText;

    //購入の内容テキスト
    [SerializeField]
    Text mainText;

    //購入確認メッセージのタイトル背景
    [SerializeField]
    RectTransform titleBG;

    //購入確認メッセージのタイトルテキスト
    [SerializeField]
    Text titleText;

    // 買うボタンを押したアイテム。
    KwShopItemData oneShopItemData;

    //一つの商品を買う場合
    [SerializeField]
    GameObject buyOneObj;

    [SerializeField]
    Image image;

    [SerializeField]
    Text priceText;

    [SerializeField]
    StatusIcon statusIcon;

    ///以下カート内の商品購入に使われる
    
    //カート内の商品購入
    [SerializeField]
    GameObject cartObj;

    //カート内ScrollViewのコンテンツリスト
    [SerializeField]
    CartContentListController contentListController;

    [SerializeField]
    Text diamondNumberText;

    [SerializeField]
    Text cashNumberText;

    [SerializeField]
    StatusIcon diamondIcon;

    [SerializeField]
    StatusIcon cashCoinIcon;

    [SerializeField]
    GameObject scrollbar;
    
    /// <summary>
    /// Textures loaded by UpdateOneImage. Each load adds one entry, and OnDestroy destroys them
    /// all.
    /// </summary>
    List<Texture2D> cachedTextureList = new List<Texture2D>();

    void Start()
    {

    }

    void Update()
    {

    }

    void Awake()
    {
    }

    public void ShowMenu()
    {
        // Passes 0.3 and an empty callback to PopupBase; HideMenu does the same on hide.
        ShowPopup(0.3f, () => { });
    }

    public void HideMenu()
    {
        HidePopup(0.3f, () => { });
    }
    
    //確認メッセージを起動して買う商品を配置する。
    //パラーメーター：どのメッセージが表示すればいい？、買う商品は何？
    public void Initialize(ShopConfirmMsgType shopMsgType,ShopOrderList newOrderList)
    {

        //どのメッセージを表示すればいいか？
        msgType = shopMsgType;
        // Later steps read both msgType and orderList, so both are set first. For ProcessOver the
        // method stops after the layout step, so price, needCash and needDiamond keep whatever an
        // earlier call left in them.
        orderList = newOrderList;


        //どんなタイプのメッセージを表示すればいいか決める
        SetObjView();

        //処理完了メッセージだった場合は何もしないで、ここで返す。
        if (msgType == ShopConfirmMsgType.ProcessOver)
            return;
        
        //違う場合、売った品物を計算する。
        price = orderList.CalculateGoodsPrice();

        //金額を計算する
        CalculateMoney();

        //確認メッセージにimageを配置し、テキストを設定し
        //幾つか必要なに応じる計算を行って表示する。

        //１つの商品を買う場合
        if (msgType == ShopConfirmMsgType.BuyGoods)
        {  
            //買う商品の表示
            SetBuyOneGoods();

            //購入確認メッセージに商品のイメージを配置する。
            UpdateOneImage();
         
        }       
        //カート内商品を買う場合、
        else if (msgType == ShopConfirmMsgType.Cart)
        {
            //購入確認メッセージにカート内商品のイメージを配置する。
            UpdateCartImage();

            //スクロールビュー内コンテンツの位置調整。数によって確認メッセージによるContetsListの位置を調整をする。
            UpdateScrollView();
        }

        //支払うカジュアルと定期課金を更新する。
        UpdateAllPrice();
    }

    // 支払う金額を更新。
    void UpdateAllPrice()
    {
        //アイテムを買う場合
        if (msgType == ShopConfirmMsgType.BuyGoods)
        {
            //支払う金額を確定する。
            UpdatePrice();
        }
        //カートでアイテムを買う場合
        else if (msgType == ShopConfirmMsgType.Cart)
        {
            //必要な定期課金を確定する。
            UpdateDiamondNumberText();

            //必要なカジュアルを確定をする。
            UpdateCashNumberText();
        }
    }

    //メッセージのタイプを設定する。
    void SetObjView()
    {
        //１つの商品を買う場合
        if (msgType == ShopConfirmMsgType.BuyGoods)
        {
                //背景の位置
                bgRect.anchoredPosition = new Vector2(0, -25);

                //背景のサイズ
                bgRect.sizeDelta = new Vector2(542, 519);
            
                //im
                noButton.gameObject.SetActive(true);
                // The BuyGoods and Cart branches set the same widgets to different fixed positions
                // and sizes, so switching type fully redoes the layout. ProcessOver changes
                // nothing and keeps the previous layout.
                noButton.anchoredPosition = new Vector2(-100, -219);
                
                yesButton.anchoredPosition = new Vector2(100, -219);
                yesButtonText.text = "はい";
                //mainText
                mainText.gameObject.SetActive(true);
                mainText.rectTransform.anchoredPosition = new Vector2(0, -161);
                
                //背景のサイズ
                titleBG.sizeDelta = new Vector2(500, 51);
                titleText.text = "購入確認";


                //買うアイテムの内容
                buyOneObj.SetActive(true);

                //カート内部品の内容
                cartObj.SetActive(false);                      
        }
        //カートでアイテムを買う場合
        else if (msgType == ShopConfirmMsgType.Cart)
        {

                //背景の位置
                bgRect.anchoredPosition = new Vector2(0, -37);

                //背景のサイズ
                bgRect.sizeDelta = new Vector2(713, 588);

                //im
                noButton.gameObject.SetActive(true);
                noButton.anchoredPosition = new Vector2(-91, -253);

                yesButton.anchoredPosition = new Vector2(109, -253);
                yesButtonText.text = "はい";

                //mainText
                mainText.gameObject.SetActive(true);
                mainText.rectTransform.anchoredPosition = new Vector2(0, -196);
               

                //背景のサイズ
                titleBG.sizeDelta = new Vector2(672, 51);
                titleText.text = "カート";

                //買うアイテムの内容
                buyOneObj.SetActive(false);

                //カート内部品の内容
                cartObj.SetActive(true);
            
        }
          
        //購入完了メッセージ
        else if (msgType == ShopConfirmMsgType.ProcessOver)
        {
            
        }


    }

    /// <summary>
    /// Copies the totals out of price, so it must run after CalculateGoodsPrice. The two
    /// Check...Enough methods and the cart price texts read these copies.
    /// </summary>
    void CalculateMoney()
    {
        needCash = price.GetPrice("cash");
        needDiamond = price.GetPrice("diamond");
    }


    //ダイヤモンドを充足があるかを確認する。
    bool CheckDiamondCoinEnough()
    {
        // Holding exactly the needed amount counts as enough: needing 100 with 100 held returns
        // true, and needing 101 returns false.
        if (needDiamond <= KwGameManager.Instance.GetPlayerAmount("diamond"))
        {
            return true;
        }
        return false;
    }

    // カジュアルを充足があるかを確認する。
    //　買う時に使う
    bool CheckCashCoinEnough()
    {
        // Same rule as the diamond check, against the player's "cash" amount.
        if (needCash <= KwGameManager.Instance.GetPlayerAmount("cash"))
        {
            return true;
        }
        return false;
    }
    
    //confirmメッセージに表示する内容を設定する
    public void SetBuyOneGoods()
    {
        // Each entry with a positive count overwrites oneShopItemData, so with several such
        // entries the last one wins. If there are none, the field keeps its previous value.
        foreach (KeyValuePair<int, int> item in orderList)
        {
            //個数が0だったら、次のアイテムを見る
            if (item.Value <= 0)
            {
                continue;
            }
            oneShopItemData = KwMasterData.GetShopDataById(orderList.GetItemType(), item.Key);
        }
    }

    //値段を更新する。
    public void UpdatePrice()
    {
        if (priceText && oneShopItemData != null)
        {
            // Shows the item's own price rather than needCash or needDiamond. The text turns red
            // when the balance of that item's amount type is below it, for example a price of 300
            // against 250 held.
            priceText.text = oneShopItemData.GetPrice().ToString();

            //所持数が購入価格より少ない時、赤く点灯させる
            if (oneShopItemData.GetPrice() > KwGameManager.Instance.GetPlayerAmount(oneShopItemData.GetAmountType()))
                priceText.color = Color.red;
            else
                priceText.color = Color.white;            
        }

        statusIcon.SetIcon(oneShopItemData.GetAmountType());        
    }

    //値段を更新する。
    void UpdateDiamondNumberText()
    {
        if (diamondNumberText && orderList != null)
        {
            // Uses needDiamond from CalculateMoney and compares it with the current balance
            // through CheckDiamondCoinEnough, so it does not recalculate the order.
            diamondNumberText.text = needDiamond.ToString();

            //所持数が購入価格より少ない時、赤く点灯させる
            if (!CheckDiamondCoinEnough())
                diamondNumberText.color = Color.red;
            else
                diamondNumberText.color = Color.white;
        }

        // The icon is fixed to diamond whatever the order contains. The cash icon below is fixed
        // the same way.
        diamondIcon.SetIcon(StatusIcon.IconType.ICON_DIAMOND);
    }

    //値段を更新する。
    void UpdateCashNumberText()
    {
        if (cashNumberText && orderList != null)
        {
            cashNumberText.text = needCash.ToString();

            //所持数が購入価格より少ない時、赤く点灯させる
            if (!CheckCashCoinEnough())
                cashNumberText.color = Color.red;
            else
                cashNumberText.color = Color.white;
        }

        cashCoinIcon.SetIcon(StatusIcon.IconType.ICON_COIN_CASH);
    }

    //confirmメッセージにimageを配置。
    public void UpdateOneImage()
    {
        // Loads the thumbnail from the folder for the item's type, using the ItemId and ".png" as
        // the file name. The callback sets the sprite and keeps the texture so OnDestroy can free
        // it. It needs oneShopItemData from SetBuyOneGoods first.
        gtFileManager.LoadExternalTexture(
            AssetPath.GetItemThumbFolder(oneShopItemData.Type), oneShopItemData.ItemId.ToString(), (newTexture) =>
            {
                image.sprite = AppUtility.CreateSpriteByTexture2D(newTexture);
                cachedTextureList.Add(newTexture);
            }, null, ".png");

    }

    void OnDestroy()
    {
        // Destroys every texture cached by UpdateOneImage, then empties the list.
        foreach (var texture in cachedTextureList) {
            Destroy(texture);
        }
        cachedTextureList.Clear();
    }

    //confirmメッセージにカート部分の商品のイメージを配置する。
    public void UpdateCartImage()
    {
        // The list controller builds the cart entries from the same orderList that was priced.
        contentListController.InitalizeContent(orderList);
    }

    //confirmメッセージのカート部分には、１個から6個までの商品が存在する場合があって、
    //それぞれの場合にで調整を行う。
    public void UpdateScrollView()
    {
        //まずcontentの位置を (0,0)に戻す。
        contentListController.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
        
        //右側への位置を調整するDistanceを選ぶ。
        int amount = orderList.CalculateGoodsTotalType();

        // The content was reset to position (0,0) above, and here the left padding is chosen from
        // the number of distinct goods.
        GridLayoutGroup gridLayoutGroup = contentListController.gameObject.GetComponent<GridLayoutGroup>();
        
        // One kind gives padding 190, two give 100 and three give 0, all with the scrollbar
        // hidden. Any other count, including 0 or four and more, gives padding 0 with the
        // scrollbar shown.
        switch (amount)
        {
            case 1:
                gridLayoutGroup.padding.left = 190;
                scrollbar.SetActive(false);
                break;

            case 2:
                gridLayoutGroup.padding.left = 100;
                scrollbar.SetActive(false);
                break;

            case 3:
                gridLayoutGroup.padding.left = 0;
                scrollbar.SetActive(false);
                break;

            default:
                gridLayoutGroup.padding.left = 0;
                scrollbar.SetActive(true);
                break;
        }     
    }

    //購入するボタンを押した時の効果
    public void OnClickYes()
    {


        //処理完了メッセージだった場合
        if (msgType == ShopConfirmMsgType.ProcessOver)
        {
            // A completion message has no purchase, and price may not have been set for it.
            return;
        }
        //お金が足りるかを調べて
        if (price.CheckEnoughMoney())          
        {
            //商品を購入する
            BuyGoods(orderList);

            //メッセージを消す
            HideMenu();

            //ボタンの音楽を再生する
            KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        }
        //もし、足りなかった場合
        else
        {
            // Plays the negative sound first. Cash is checked before diamonds, so a cash shortfall
            // shows the exchange dialog even when diamonds are also short. The exchange dialog
            // gets the missing cash from price, the diamonds ShopManager computes for it, and the
            // order's diamond price. If neither check finds a shortfall, only the sound plays. For
            // a diamond shortfall, needing 150 while holding 100 shows a lack of 50.
            KwAudioManager.GetInstance().PlayAudioByName("button_negative");
            //カジュアルが足りるかを調べて
            if (!CheckCashCoinEnough())
            {                
                //足りない　カジュアル数
                int lackCash = price.GetLackMoney("cash");

                //足りない　カジュアル　対応する　必要なダイヤ計算
                needExchangeDiamond = ShopManager.GetInstance().CoinCalculateExchangeDiamond(lackCash);

                //カジュアル足りない場合確認メッセージを表示
                HudController.GetInstance().ShowCoinExchangeModalDialog(lackCash, needExchangeDiamond, price.GetPrice("diamond"),
                    OnExchangeSuccess, null, null, null, "はい", "いいえ");

            }
            //ダイヤが足りるかを調べて
            else if (!CheckDiamondCoinEnough())
            {
                //足りないダイヤを計算して
                int lackDiamond = price.GetPrice("diamond") - KwGameManager.Instance.PlayerInfo.Diamond;

                //足りない分を表示する
                ShowDiamondLackMessage(lackDiamond);
            }
        }
    }

    // 商品を購入。既存の商品セットに加算する。
    // データはDictionaryとして受け取り、カート内の情報に対応する形にして返す。
    public bool BuyGoods(ShopOrderList orderList)
    {
        // コインと所持金チェック。
        ShopOrderPrice price = orderList.CalculateGoodsPrice();
        // The price is recalculated here from the parameter, which shadows the field, so this
        // check does not depend on Initialize.
        if (!price.CheckEnoughMoney())
        {
            return false;
        }

        // サーバーと通信。
        HudController.GetInstance().LoadingObj.SetActive(true);
        // The loading overlay is shown before the request is sent, and each of the three callbacks
        // below turns it off again.
        ShopService.Instance.SendPurchaseData(orderList,
        (Dictionary<string, object> dataContent) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            // 成功。
            gtLogger.Log("ShopManager", "PutPurchaseData success");

            // ダイヤとコインを返す。
            if (dataContent.ContainsKey("now_cash"))
            {
                // The server's values replace the local balances instead of subtracting locally,
                // and each is applied only when its key is present.
                KwGameManager.Instance.PlayerInfo.Coin = Convert.ToInt32(dataContent["now_cash"]);
            }
            if (dataContent.ContainsKey("now_diamond"))
            {
                KwGameManager.Instance.PlayerInfo.Diamond = Convert.ToInt32(dataContent["now_diamond"]);
            }

            // マスターデータの更新は不要。カート内の情報を反映すれば OK。

            //購入したアイテムを反映
            if (dataContent.ContainsKey("bought_items"))
            {
                // 追加したアイテム数を反映。
                KwShopItemData shopItemData;
                // Walks only the entries with a positive count. Avatar items also get their owned
                // count raised by that count, keyed by ItemId rather than the shop id.
                foreach (KeyValuePair<int, int> item in orderList)
                {
                    //個数が0だったらスキップ
                    if (item.Value <= 0)
                    {
                        continue;
                    }
                    shopItemData = KwMasterData.GetShopDataById(orderList.GetItemType(), item.Key);

					// QUEST_ID_5_GOAL_3の取得判定およびnotify.
					KwItemData kwItemData = KwMasterData.GetItemDataById(orderList.GetItemType(), shopItemData.ItemId);
					Debug.Log("[buy]" + kwItemData.Category + "_" + kwItemData.Id);
					// Reports a "buy_item" goal for each bought item, keyed by the hash of its
					// category and id joined with an underscore.
					gtSingleton<QuestDataManager>.Instance.GoalProgressCheck(gtHelpers.Hash("buy_item"), gtHelpers.Hash(kwItemData.Category + "_" + kwItemData.Id), 0, 0);

                    //着せ替えアイテムの場合
                    if (shopItemData.Type == "avatar")
                    {
                        //ShopItemIdをItemIdに変換する必要がある
                        ShopManager.GetInstance().ChangeItemCount(shopItemData.Type, shopItemData.ItemId, item.Value);
                    }

                }
            }
            // 完了メッセージを表示。
            ShowProcessOverMsg();

            // 購入に使った商品を除去する
            if (msgType == ShopConfirmMsgType.Cart)
            {
                // カート内アイテムを除去。
                shopScreenController.DoClearCartBuyList();
            }
            else
            {
                // 購入したアイテムの数え上げ状態をリセットする。
                UncheckOneShopItem(oneShopItemData);
            }

            // 反映。
            shopScreenController.UpdateShopContent();


        },
        (KwServerResponse obj) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            // 通信エラー。
            gtLogger.Log("ShopManager", "SendPurchaseData error");
            HudController.GetInstance().ShowErrorMsgDialog(obj);
        },
        (Exception obj) =>
        {
            HudController.GetInstance().LoadingObj.SetActive(false);
            HudController.GetInstance().ShowExceptionMsgDialog(obj);
        });
        // Returns true as soon as the request is sent, before any reply, so it does not mean the
        // purchase succeeded.
        return true;
    }


    //購入したアイテムの数え上げ状態をリセットする。
    public void UncheckOneShopItem(KwShopItemData shopItemData)
    {
        // Only items the shop screen still counts as ordered are clicked off, passing false and
        // null to ClickNewItem.
        if (shopScreenController.GetShopOrderCount(shopItemData.Id) > 0)
            shopScreenController.ClickNewItem(shopItemData, false, null);
    }

    //購入完了メッセージを表示する。
    public void ShowProcessOverMsg()
    {
        //何を買ったかを判断する為変数
        string buyItemType;

        if (msgType == ShopConfirmMsgType.Cart)
        {
            // For a cart, this reads the screen controller's order list. In BuyGoods it runs
            // before DoClearCartBuyList.
            buyItemType = shopScreenController.GetShopOrderList().GetItemType();
        }
        else
        {
            buyItemType = oneShopItemData.Type;
        }

        //メッセージから消える
        HideMenu();
        //完了メッセージ

        //アバターには決定のメッセージを表示する。
        if (buyItemType == "avatar")
        {
            // For avatar items the first button calls OnGotoCustomize, which closes the shop menu
            // for customizing. Other types get a single-button dialog.
            HudController.GetInstance().ShowYesNoModalDialog("購入完了", "商品の購入が完了しました", OnGotoCustomize, null, null, "今すぐ着替える", "買い物を続ける");
        }
        else
        {           
            HudController.GetInstance().ShowModalDialog("購入完了", "商品の購入が完了しました", null, null, "はい");
        }
        
    }

    public void OnGotoCustomize(object data)
    {
        shopScreenController.CloseMenuToCustomize();
    }
    
    
    // ダイヤが足りないメッセージを表示する。
    public void ShowDiamondLackMessage(int diamondNumber)
    {
        String messageText = "購入にはダイヤが必要です。\nダイヤを購入しますか？";

        // diamondNumber is the shortfall worked out in OnClickYes, passed on for display. Choosing
        // yes opens the diamond purchase through OnClickBuyDaimond.
        HudController.GetInstance().ShowDiamondLackModalDialog(diamondNumber, messageText, OnClickBuyDaimond, null, null, "はい", "いいえ");
    }

    // カジュアル交換のダイヤの計算
    public void OnExchangeSuccess(object data)
    {
        // Recolours the price texts against the balances after the exchange. The needed amounts
        // themselves are not recalculated.
        UpdateAllPrice();
    }

    // ダイヤ購入画面の開示
    public void OnClickBuyDaimond(object data)
    {
        HudController.GetInstance().OnClickAddDiamondButton(true);
    }
    
    //購入しないボタンを押された時の効果
    public void OnClickNo()
    {
        // Cancelling changes no data; it only plays the sound and hides the popup.
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HideMenu();
    }

}
