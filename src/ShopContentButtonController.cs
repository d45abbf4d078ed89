/*
 * Drives one shop list entry: InitializeUI takes the item, UpdateUI shows either its buy button or
 * its lock button by comparing the player's level with the item's, and the two buttons forward to
 * callbacks set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopContentButtonController : ItemCategoryContentButton
{
    [SerializeField]
    Button buyButton;

    [SerializeField]
    Text priceText;

    [SerializeField]
    Button lockButton;

    [SerializeField]
    Text lvText;

    public StatusIcon statusIcon;

    KwShopItemData shopItem;

    public OnClickShopContentBuyBtnCallBack buyBtnCallBack = null;
    public delegate void OnClickShopContentBuyBtnCallBack(ShopContentButtonController contentButton);
    public OnClickShopContentLockBtnCallBack lockBtnCallBack = null;
    public delegate void OnClickShopContentLockBtnCallBack(ShopContentButtonController contentButton);

    public override void InitializeUI()
    {
        // itemObj is cast directly, so it must hold a KwShopItemData. Without this call,
        // UpdateUI's level check has no item to read.
        shopItem = (KwShopItemData)itemObj;
    }

    public override void UpdateUI()
    {
        // Exactly one of the two buttons is active. With the buy button the price and currency
        // icon are shown; with the lock button, the required level.
        bool isLevelEnough = CheckLevelEnough();                                        //SHOPアイテムのレベルが足りて場合
        buyButton.gameObject.SetActive(isLevelEnough);
        lockButton.gameObject.SetActive(!isLevelEnough);

        if (isLevelEnough)
        {
            UpdatePrice();
            UpdateCoinType();
        }
        else
        {
            UpdateLockLevel();      //レベルが足りない場合、レベルを更新する
        }
    }
    
    //商品がプレイヤーのレベルを為に置った場合
    public bool CheckLevelEnough()
    {
        int playerLevel = KwGameManager.Instance.PlayerInfo.Level;        //ユーザーレベルを情報を取って
        // Equal levels pass: at level 5 an item needing level 5 can be bought, but one needing
        // level 6 is locked.
        if (playerLevel < shopItem.Level)                                       //ユーザーレベルで商品を買えないの場合
            return false;
        return true;
    }

    // 値段を更新する。
    public void UpdatePrice()
    {
        if (priceText != null && shopItem != null)
            priceText.text = shopItem.GetPrice().ToString();
    }

    //レベルが低くて使用の時はユーザーに教えてあげます。
    public void UpdateLockLevel()
    {
        if (lvText != null && shopItem != null)
            lvText.text = "Lv " + shopItem.Level.ToString();
    }

    //お金のタイプ
    public void UpdateCoinType()
    {
        if (shopItem != null)
        {
            statusIcon.SetIcon(shopItem.GetAmountType());
        }
    }


   //変数のgetとset
    public KwShopItemData GetShopItem()
    {
        return shopItem;
    }
        

    /// <summary>
    /// Both callbacks start as null, so until one is set its click does nothing.
    /// </summary>
    public void SethopContentBuyBtnCallBack(OnClickShopContentBuyBtnCallBack newBuyBtnCallBack)
    {
        buyBtnCallBack = newBuyBtnCallBack;
    }

    // ボタンを押した時。
    public void OnClickBuy()
    {
        // 情報を取得。
        if (buyBtnCallBack != null)
            buyBtnCallBack.Invoke(this);
    }


    public void SethopContentLockBtnCallBack(OnClickShopContentLockBtnCallBack newLockBtnCallBack)
    {
        lockBtnCallBack = newLockBtnCallBack;
    }

    // ボタンを押した時。
    public void OnClickLock()
    {
        // 情報を取得。
        if (lockBtnCallBack != null)
            lockBtnCallBack.Invoke(this);
    }


    public override string GetImageName()
    {
        //商品の番号で命名する。
        return shopItem.ItemId.ToString();
    }

    public override string GetImageFolder()
    {
        //商品の種類でカテゴリーを分ける
        return AssetPath.GetItemThumbFolder(shopItem.Type);
    }

    public override int GetDataId()
    {
        // Returns 0 when no item has been set yet.
        if (shopItem != null)
        {
            return shopItem.Id;
        }
        return 0;
    }
}
