/*
 * Sends feature status requests to the server and passes the result to callbacks supplied by the
 * caller: one for success, one for an error response and one for an exception. Any callback may be
 * null and is then skipped.
 */
using System;
using System.Collections.Generic;
using BestHTTP;

public class GameEventService : ServiceBase
{
    /// <summary>
    /// One request object is shared by every call. GetFeatureStatus clears it before filling it,
    /// and Initialize replaces it each time it runs.
    /// </summary>
    private static KwServerRequest request;
    protected static GameEventService sharedInstance = null;


    public static void Initialize()
    {
        request = new KwServerRequest();
        if (sharedInstance == null)
        {
            sharedInstance = new GameEventService();
        }
    }

    public static GameEventService GetInstance()
    {
        if (sharedInstance == null)
        {
            Initialize();
        }

        return sharedInstance;
    }

    public static GameEventService Instance
    {
        get
        {
            return GetInstance();
        }
    }

    public void GetFeatureStatus(string key, Action<Dictionary<string, object>> OnSuccess, Action<KwServerResponse> OnError, Action<Exception> onException)
    {
        request.Clear();
        request.Method = HTTPMethods.Get;
        request.Category = "feature";
        request.Action = "status";
        // The feature key is the only parameter added to the request.
        request.Parameters.Add(key);

        KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse obj) =>
        {
            if (OnSuccess != null)
            {
                // Content is cast with as, so a reply whose content is not a dictionary reaches
                // OnSuccess as null.
                OnSuccess(obj.Content as Dictionary<string, object>);
            }
        }, (KwServerResponse obj) =>
        {
            if (OnError != null)
            {
                OnError(obj);
            }
        }, (Exception ex) =>
        {
            if (onException != null)
            {
                onException(ex);
            }
        }));
    }
}
