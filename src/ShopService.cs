/*
 * Builds shop requests to the game server and runs them as coroutines through KwGameManager. The
 * result goes to the caller's success, error or exception callback, and each callback is skipped
 * if null. All three senders share one static KwServerRequest: each clears it, then sets the
 * method, category, action and arguments before sending. The service is a lazily created
 * singleton, and Initialize also creates the shared request.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;

public class ShopService : ServiceBase
{

    /// <summary>
    /// 静态变量
    /// </summary>
    static private KwServerRequest request;

    static private ShopService sharedInstance;

    public ShopService()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    static public void Initialize()
    {
        // Every Initialize call replaces the shared request with a new one, even when the instance
        // already exists.
        request = new KwServerRequest();

        if (sharedInstance == null)
        {
            sharedInstance = new ShopService();
        }
    }

    /// <summary>
    /// 获取静态实例
    /// </summary>
    static public ShopService GetInstance()
    {
        if (sharedInstance == null)
        {
            Initialize();
        }

        return sharedInstance;
    }
    static public ShopService Instance
    {
        get
        {
            return GetInstance();
        }
    }

    /// <summary>
    /// 发送购买请求
    /// </summary>
    public void SendPurchaseData(ShopOrderList orderList, System.Action<Dictionary<string, object>> OnSuccess, System.Action<KwServerResponse> OnError, System.Action<System.Exception> onException)
    {
        // Clear drops whatever the previous send left in the shared request.
        request.Clear();

        request.Method = HTTPMethods.Post;
        request.Category = "shop";
        request.Action = "purchase";
        foreach (int key in orderList.Keys)
        {
            // Each SKU with a positive count becomes a query pair of SKU ID and count. Zero and
            // negative entries left in the order are not sent.
            if (orderList[key] > 0)
            {
                request.Query.Add(key.ToString(), orderList[key].ToString());
            }
        }

        KwGameManager.BeginCoroutine(request.SendRequest(obj =>
        {
            if (OnSuccess != null)
            {
                // The cast uses as, so content that is not a string-keyed dictionary reaches
                // OnSuccess as null.
                OnSuccess(obj.Content as Dictionary<string, object>);
            }
        }, obj =>
        {
            if (OnError != null)
            {
                OnError(obj);
            }
        }, (ex) =>
        {
            if (onException != null)
            {
                onException(ex);
            }
        }));
    }
    /// <summary>
    /// 发送充值请求
    /// </summary>
    public void SendBuyGameCurrencyData(int shopItemID, string itemType, System.Action<Dictionary<string, object>> OnSuccess, System.Action<KwServerResponse> OnError, System.Action<System.Exception> onException)
    {
        request.Clear();
        request.Method = HTTPMethods.Post;
        request.Category = "shop";
        // "energy" maps to the recharge action and "cash" to the cash action. Any other type is
        // logged, and the method returns without sending or calling a callback.
        if (itemType == "energy")
        {
            request.Action = "recharge";
        }
        else if (itemType == "cash")
        {
            request.Action = "cash";
        }
        else
        {
            gtLogger.Log("SendGameCurrencyData itemtype error:" + itemType);
            return;
        }

        // The shop item ID is sent as a parameter rather than as a query pair.
        request.Parameters.Add(shopItemID.ToString());

        KwGameManager.BeginCoroutine(request.SendRequest(obj =>
        {
            if (OnSuccess != null)
            {
                OnSuccess(obj.Content as Dictionary<string, object>);
            }
        }, obj =>
        {
            if (OnError != null)
            {
                OnError(obj);
            }
        }, (ex) =>
        {
            if (onException != null)
            {
                onException(ex);
            }
        }));
    }
    /// <summary>
    /// 发送钻石换金币兑换请求
    /// </summary>
    public void SendExchangeDiamond(int exchangeDiamond, System.Action<Dictionary<string, object>> OnSuccess, System.Action<KwServerResponse> OnError, System.Action<System.Exception> onException)
    {
        // The server is sent the coin amount, not the diamond count: 5 diamonds at the rate of 10
        // become a cash_amount of 50.
        int cashCount = exchangeDiamond * ShopManager.GetInstance().GetDiamondToCoinRate();

        request.Clear();
        request.Method = HTTPMethods.Post;
        request.Category = "shop";
        request.Action = "exchange";
        request.Query.Add("cash_amount", cashCount.ToString());

        KwGameManager.BeginCoroutine(request.SendRequest(obj =>
        {
            if (OnSuccess != null)
            {
                OnSuccess(obj.Content as Dictionary<string, object>);
            }
        }, obj =>
        {
            if (OnError != null)
            {
                OnError(obj);
            }
        }, (ex) =>
        {
            if (onException != null)
            {
                onException(ex);
            }
        }));
    }
}
