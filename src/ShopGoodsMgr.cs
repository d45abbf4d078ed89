/*
 * Keeps the shop catalogue in memory and builds purchase orders from it. ShopManager.AddGoods
 * stores each GoodsBase by SKU ID in one table, then records that SKU under its category and name
 * in the index for its item type. Lookups by item type, category and name get the SKU ID from that
 * index and then fetch the goods from the SKU table. ShopOrderList holds per-SKU counts for one
 * item type. Its price totals go into ShopOrderPrice, which compares them with the player's
 * balance for each amount type. ShopManager is a lazily created singleton that also runs the
 * diamond-to-coin exchange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//--每件商品的基础结构
public class GoodsBase
{
    /// <summary>
    /// Key in AllGoodsSkuDic. Lookup code treats 0 as "no goods", so a registered item needs a
    /// nonzero SKU ID.
    /// </summary>
    private int skuID;

    private string itemType;
    private int itemID;

    private string category;
    private string name;
    private int price;
    private string amountType;
    private int index;

    public GoodsBase()
    {

    }
    public GoodsBase(int skuID, string newItemType, int newItemID, string newCategory, string newName, int newPrice, string newAmountType, int newIndex)
    {
        SetGoods(skuID, newItemType, newItemID, newCategory, newName, newPrice, newAmountType, newIndex);
    }

    public int SkuID { get { return skuID; } set { skuID = value; } }
    public string ItemType { get { return itemType; } set { itemType = value; } }
    public int ItemID { get { return itemID; } set { itemID = value; } }
    public string Category { get { return category; } set { category = value; } }
    public string Name { get { return name; } set { name = value; } }
    public int Price { get { return price; } set { price = value; } }
    public string AmountType { get { return amountType; } set { amountType = value; } }
    public int Index { get { return index; } set { index = value; } }

    public void SetGoods(int newSkuID, string newItemType, int newItemID, string newCategory, string newName, int newPrice, string newAmountType, int newIndex)
    {
        skuID = newSkuID;
        itemType = newItemType;
        itemID = newItemID;
        category = newCategory;
        name = newName;
        price = newPrice;
        amountType = newAmountType;
        index = newIndex;
    }
}

//--根据商品名获取商品标识的字典
public class GoodsDicBase : Dictionary<string, int>
{
    public GoodsDicBase()
    {

    }

    /// <summary>
    /// Returns 0 for a missing name, so 0 is the not-found value for every caller of this map.
    /// </summary>
    public int GetGoodsSkuID(string name)
    {
        if (ContainsKey(name))
        {
            return this[name];
        }
        return 0;
    }
    /// <summary>
    /// Overwrites an existing entry instead of throwing, as Dictionary.Add would on a duplicate
    /// key.
    /// </summary>
    public void SetGoodsSkuID(string name, int SkuID)
    {
        if (ContainsKey(name))
        {
            this[name] = SkuID;
        }
        else
        {
            Add(name, SkuID);
        }
    }
}

//--根据类型指明也就是category类型获取商品字典的字典（只能用于普通商品）
public class AllGoodsDicBase : Dictionary<string, GoodsDicBase>
{
    public AllGoodsDicBase()
    {

    }

    public void Init()
    {

    }

    public virtual GoodsBase CreateGoods()
    {
        return new GoodsBase();
    }

    /// <summary>
    /// AddGoods creates each new category map through this, so a subclass can supply its own
    /// GoodsDicBase type.
    /// </summary>
    public virtual GoodsDicBase CreateGoodsDic()
    {
        return new GoodsDicBase();
    }

    /// <summary>
    /// Returns null for a category that has never had goods added. AddGoods relies on that to
    /// create the category map on first use.
    /// </summary>
    public virtual GoodsDicBase GetGoodsDic(string category)
    {
        if (ContainsKey(category))
        {
            return this[category];
        }
        return null;
    }

    /// <summary>
    /// Yields 0 when either the category or the name is absent.
    /// </summary>
    public int GetGoodsSkuID(string category, string name)
    {
        if (ContainsKey(category))
        {
            GoodsDicBase goodsDic = this[category];
            if (goodsDic != null)
            {
                return goodsDic.GetGoodsSkuID(name);
            }
        }
        return 0;
    }
    //--把这个商品的SKUID增加到每个种类的 名字 索引字典表里
    public bool AddGoods(int skuID, string category, string name)
    {
        GoodsDicBase goodsDic;
        if (GetGoodsDic(category) == null)
        {
            goodsDic = CreateGoodsDic();
            Add(category, goodsDic);
        }
        else
        {
            goodsDic = this[category];
        }

        // A name is mapped only while it still resolves to 0, so the first SKU added under a
        // category and name keeps that slot and later ones get false. A name mapped to SKU 0
        // counts as free.
        if (goodsDic.GetGoodsSkuID(name) == 0)
        {
            goodsDic.SetGoodsSkuID(name, skuID);
            return true;
        }
        return false;
    }

}

//--按照skuID索引的商品字典
public class AllGoodsSkuDic : Dictionary<int, GoodsBase>
{
    public AllGoodsSkuDic()
    {

    }

    /// <summary>
    /// Refuses null goods and SKU IDs already present, returning false instead of letting
    /// Dictionary.Add throw.
    /// </summary>
    public bool AddGoods(GoodsBase goods)
    {
        if (goods == null)
        {
            return false;
        }

        if (ContainsKey(goods.SkuID))
        {
            //不重复添加
            return false;
        }
        Add(goods.SkuID, goods);
        return true;
    }

    public GoodsBase GetGoods(int skuID)
    {
        if (!ContainsKey(skuID))
        {
            return null;
        }
        return this[skuID];
    }
}

//--购买订单的类
public class ShopOrderList : Dictionary<int, int>
{
    //该list中的数据属于的类型
    private string itemType = string.Empty;
    //按加入顺序记录需要购买的商品skuID
    private List<int> itemOrderList = new List<int>();
    public ShopOrderList()
    {

    }

    public string GetItemType()
    {
        return itemType;
    }

    public void SetItemType(string shopItemType)
    {
        this.itemType = shopItemType;
    }

    /// <summary>
    /// Returns 0 for SKUs that were never set.
    /// </summary>
    public int GetOrderCount(int skuID)
    {
        if (ContainsKey(skuID))
        {
            return this[skuID];
        }
        return 0;
    }
    //--往list里面已购买字典追加，记录需要购买的商品skuID，如果不需要购买或者退回就删除
    public void SetOrderCount(int skuID, int count)
    {
        // The count stays in the dictionary even when it is zero or negative, which is why every
        // calculation below skips values at or below zero. Only itemOrderList drops the SKU.
        this[skuID] = count;

        if (count > 0)
        {
            // The Exists check keeps each SKU in the order list once, so setting its count again
            // leaves it in its first position.
            if (!itemOrderList.Exists(v => v == skuID))
            {
                itemOrderList.Add(skuID);
            }
        }
        else
        {
            if (itemOrderList.Exists(v => v == skuID))
            {
                itemOrderList.Remove(skuID);
            }
        }
    }

    /// <summary>
    /// Returns the field itself, so a caller that changes the list changes this order.
    /// </summary>
    public List<int> GetItemOrderList()
    {
        return itemOrderList;
    }

    /// <summary>
    /// Clears both the counts and the order list so the two stay in step.
    /// </summary>
    public void ClearAllItem()
    {
        Clear();
        itemOrderList.Clear();
    }

    //计算所有购买商品的个数
    public int CalculateGoodsTotalCount()
    {
        // Example: counts {SKU 5: 2, SKU 7: 0, SKU 9: 3} give 5 here and 2 in
        // CalculateGoodsTotalType.
        int totalCount = 0;

        foreach (KeyValuePair<int, int> item in this)
        {
            if (item.Value <= 0)
            {
                continue;
            }
            totalCount += item.Value;
        }

        return totalCount;
    }

    //计算所有购买商品的种类数
    public int CalculateGoodsTotalType()
    {
        int totalCount = 0;

        foreach (KeyValuePair<int, int> item in this)
        {
            if (item.Value <= 0)
            {
                continue;
            }
            totalCount++;
        }

        return totalCount;
    }

    //计算总共需要多少钱
    public ShopOrderPrice CalculateGoodsPrice()
    {
        // Sums price times count per amount type, so a mixed order yields one total per amount
        // type. For example, prices 30 and 5 in one amount type with counts 2 and 1 give 65.
        ShopOrderPrice price = new ShopOrderPrice();
        KwShopItemData shopItemData;
        foreach (KeyValuePair<int, int> item in this)
        {
            if (item.Value <= 0)
            {
                //计算货币的时候要扣除不买的
                continue;
            }

            // The master-data lookup uses the type from SetItemType, so that must be set before
            // pricing.
            shopItemData = KwMasterData.GetShopDataById(GetItemType(), item.Key);
            if (!price.ContainsKey(shopItemData.GetAmountType()))
            {
                price.Add(shopItemData.GetAmountType(), shopItemData.GetPrice() * item.Value);
            }
            else
            {
                price[shopItemData.GetAmountType()] += shopItemData.GetPrice() * item.Value;
            }
        }

        return price;
    }

    //当前购物车中是否有购买的物品
    public bool CheckBuyAnything()
    {
        // Returns true as soon as any SKU has a positive count. An order holding only zero or
        // negative entries counts as empty.
        foreach (KeyValuePair<int, int> pair in this)
        {
            if (pair.Value <= 0)
            {
                continue;
            }
            return true;
        }
        return false;
    }
}

public class ShopOrderPrice : Dictionary<string, int>
{
    public ShopOrderPrice()
    {

    }

    /// <summary>
    /// Fails on the first amount type whose total exceeds the player's balance for that type. An
    /// empty price passes.
    /// </summary>
    public bool CheckEnoughMoney()
    {
        foreach (KeyValuePair<string, int> pair in this)
        {
            if (KwGameManager.Instance.GetPlayerAmount(pair.Key) < pair.Value)
            {
                return false;
            }
        }
        return true;
    }

    //使用amounttype 获取某啥类型的商品的需要支付的金额数量
    public int GetPrice(string amountType)
    {
        if (ContainsKey(amountType))
        {
            return this[amountType];
        }
        return 0;
    }

    /// <summary>
    /// Shortfall for one amount type, clamped at 0. A total of 120 against a balance of 100 gives
    /// 20, and a type not in the price gives 0.
    /// </summary>
    public int GetLackMoney(string amountType)
    {
        if (!ContainsKey(amountType))
        {
            return 0;
        }

        int lackMoney = this[amountType] - KwGameManager.Instance.GetPlayerAmount(amountType);
        if (lackMoney > 0)
        {
            return lackMoney;
        }
        return 0;
    }
}

/// <summary>
/// GetInstance builds the single instance on its first call, and the constructor creates the empty
/// catalogue tables.
/// </summary>
public class ShopManager
{
    private AllGoodsSkuDic allGoodsSkuDic;

    private AllGoodsDicBase avatarAllGoodsDic;
    private AllGoodsDicBase interiorAllGoodsDic;

    private static ShopManager instance;

    /// <summary>
    /// Order that the shop UI stores and reads back through SetShopUIOrderList and
    /// GetShopUIOrderList. It is null until set.
    /// </summary>
    private ShopOrderList uiOderList;

    private int diamondToCoinRate = 10;//1钻石兑换10金币

    public ShopManager()
    {
        Init();
    }
    public static ShopManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ShopManager();
        }
        return instance;
    }
    //--初始化商城本地数据，应该在商城开启前调用。
    private void Init()
    {
        // Each table is created only if null, so calling Init again keeps the goods already
        // registered.
        if (allGoodsSkuDic == null)
        {
            allGoodsSkuDic = new AllGoodsSkuDic();
        }

        if (avatarAllGoodsDic == null)
        {
            avatarAllGoodsDic = new AllGoodsDicBase();
        }
        if (interiorAllGoodsDic == null)
        {
            interiorAllGoodsDic = new AllGoodsDicBase();
        }
    }

    //--获取整体的数据信息
    public static AllGoodsSkuDic GetGoodsSkuMgr()
    {
        return GetInstance().allGoodsSkuDic;
    }

    //--根据物品类型 获取相关数据信息
    public static AllGoodsDicBase GetGoodsMgr(string itemType)
    {
        return GetInstance().GetGoodsDicMgr(itemType);
    }

    //--只是一层mgr脱壳，如果增加新类型要在此增加
    public AllGoodsDicBase GetGoodsDicMgr(string itemType)
    {
        // Only "avatar" and "interior" have indexes. Any other item type gets null, which callers
        // treat as unsupported.
        switch (itemType)
        {
            case "avatar":
                return avatarAllGoodsDic;

            case "interior":
                return interiorAllGoodsDic;
        }
        return null;
    }

    //--给allGoodsSkuDic和对应的mgr增加数据
    public bool AddGoods(GoodsBase goods)
    {
        if (goods == null)
        {
            return false;
        }
        //本地保存一份按照skuid进行的物品表
        if (allGoodsSkuDic.GetGoods(goods.SkuID) == null)
        {
            // The goods go into the SKU table before the item-type index is checked. Goods with an
            // unsupported item type therefore stay stored by SKU even though this method returns
            // false. The index's own duplicate-name result is not used.
            if (allGoodsSkuDic.AddGoods(goods))
            {
                AllGoodsDicBase goodsMgr = GetGoodsDicMgr(goods.ItemType);
                if (goodsMgr != null)
                {
                    goodsMgr.AddGoods(goods.SkuID, goods.Category, goods.Name);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        // An SKU already in the table returns false without touching either index.
        return false;
    }

    //--根据skuid 获取对应商品
    public GoodsBase GetGoods(int skuID)
    {
        return allGoodsSkuDic.GetGoods(skuID);
    }

    //--根据 商品类型，   物品种类， 物品id(名字) 获取 对应的商品
    public GoodsBase GetGoods(string itemType, string category, string name)
    {
        AllGoodsDicBase mgr = GetGoodsDicMgr(itemType);
        if (mgr == null)
        {
            return null;
        }

        // A 0 from the index means the category or the name is unknown.
        int skuID = mgr.GetGoodsSkuID(category, name);
        if (skuID == 0)
        {
            return null;
        }

        return GetGoods(skuID);
    }

    #region 钻石换金币

    //钻石兑换金币
    public void DiamondExchangeToCoin(int exchangeDiamond, System.Action<object> OnSuccess)
    {
        int nowDiamond = KwGameManager.Instance.PlayerInfo.Diamond;
        // This is the balance left after the exchange. If it is negative there are too few
        // diamonds, so only a log entry is written and no callback runs.
        int lackDiamond = nowDiamond - exchangeDiamond;

        if (lackDiamond < 0)
        {
            gtLogger.Log("DiamondExchangeToCoin, diamond not enough, exchange diamond:" + exchangeDiamond.ToString() + ",now diamond:" + KwGameManager.Instance.PlayerInfo.Diamond);
            return;
        }

        // The loading indicator is shown before the request, and each of the three callbacks hides
        // it again.
        HudController.GetInstance().LoadingObj.gameObject.SetActive(true);
        ShopService.Instance.SendExchangeDiamond(exchangeDiamond,
            obj =>
            {
                HudController.GetInstance().LoadingObj.gameObject.SetActive(false);

                //更新玩家货币信息           
                KwGameManager.Instance.PlayerInfo.Diamond = System.Convert.ToInt32(obj["now_diamond"]);
                // The player's diamond and coin balances are replaced with the server's
                // now_diamond and now_cash values before OnSuccess runs.
                KwGameManager.Instance.PlayerInfo.Coin = System.Convert.ToInt32(obj["now_cash"]);

                if (OnSuccess != null)
                {
                    OnSuccess(obj);
                }

                gtLogger.Log("SendExchangeDiamond:" + System.Convert.ToString(obj["cash"]) + ","
                    + System.Convert.ToString(obj["now_cash"]) + "," + System.Convert.ToString(obj["diamond"]) + "," +
                    System.Convert.ToString(obj["now_diamond"]));
            },
            obj =>
            {
                HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
                // Error responses and exceptions go to separate dialogs, and OnSuccess is not
                // called for either.
                HudController.GetInstance().ShowErrorMsgDialog(obj);
            },
            obj =>
            {
                HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
                HudController.GetInstance().ShowExceptionMsgDialog(obj);
            });
    }

    #endregion

    //替换换装服装
    public bool ChangeItemCount(string itemType, int itemID, int changeCount)
    {
        // Only avatar items are changed. For any other item type nothing happens, and true is
        // returned either way.
        if (itemType == "avatar")
        {
            PlayerItemManager.GetItemMgr(itemType).ChangeItemCount(itemID, changeCount);
        }

        return true;
    }

    //获得购物车东西
    public bool BuyGoods(ShopOrderList orderList)
    {

        return true;
    }

    public int GetDiamondToCoinRate()
    {
        return diamondToCoinRate;
    }

    public int CoinCalculateExchangeDiamond(int coin)
    {
        // Rounds up: 25 coins at a rate of 10 give 2 with a remainder of 5, so 3 diamonds are
        // needed.
        int diamondCount = coin / diamondToCoinRate;
        if (coin % diamondToCoinRate != 0)
        {
            diamondCount++;
        }

        return diamondCount;
    }

    public void SetShopUIOrderList(ShopOrderList list)
    {
        uiOderList = list;
    }

    public ShopOrderList GetShopUIOrderList()
    {
        return uiOderList;
    }
}
