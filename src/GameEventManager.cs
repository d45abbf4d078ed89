/*
 * Keeps one event instance per still-running feature from master data, keyed by feature key, and
 * answers questions across events: which dialog to show, whether a scene can be entered, and which
 * event is open. The singleton builds this dictionary on first access and starts a Polling
 * coroutine. Every half second, Polling sets the shared improve stage from the open improve event,
 * resets that event's variables the first time its Id is seen, and records it as ImproveInstance.
 * The remaining methods read the dictionary or the variable table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameEventManager
{
    public static string EventTag = "_event";
    private static GameEventManager instance;
    /// <summary>
    /// Set by Polling when it sees an open improve event with a new Id. Until then ImproveInstance
    /// creates a fresh instance with no feature data, and its GetOpened answers false.
    /// </summary>
    private static GameEventImproveManager nowEventImproveManager;

    /// <summary>
    /// Id of the improve event Polling last handled. It becomes 0 after the improve session closes,
    /// so the next open event counts as new.
    /// </summary>
    private int improveEventID;

    public static GameEventManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Initialize runs right after construction and before the instance is returned, so
                // the first caller also starts Polling.
                instance = new GameEventManager();
                instance.Initialize();
            }
            return instance;
        }
    }

    public static GameEventImproveManager ImproveInstance
    {
        get
        {
            if (nowEventImproveManager == null)
            {
                nowEventImproveManager = new GameEventImproveManager();
            }
            return nowEventImproveManager;
        }
    }

    //instance
    private Dictionary<string, GameEventInstanceBase> eventDic;

    private void Initialize()
    {
        if (eventDic == null)
        {
            eventDic = new Dictionary<string, GameEventInstanceBase>();
        }

        InitializeData();

        KwGameManager.BeginCoroutine(Polling());
    }

    private void InitializeData()
    {
        // Events whose To time has passed are skipped, and a key already in eventDic is not
        // replaced. Mission events get a plain base instance from CreateEventInstanceBase.
        foreach (KeyValuePair<int, KwFeatureData> kvp in KwMasterData.LstFeatureData)
        {
            KwFeatureData data = kvp.Value;
            uint nowTime = KwServerRequest.GetServerTimeStamp();

            //活動尚未結束再執行
            if (nowTime < data.To && !eventDic.ContainsKey(data.Key))
            {
                if( data.Type == FeatureType.Improve || data.Type == FeatureType.Mission || data.Type == FeatureType.Vacation )
                {
                    eventDic.Add(data.Key, CreateEventInstanceBase(data.Type));
                    // ReadFeatureData must run before Initialize, so the instance already has its
                    // feature data and shop settings.
                    eventDic[data.Key].ReadFeatureData(data);
                    eventDic[data.Key].Initialize();
                }
            }
        }
    }

    //目前Field/Shop event和EP Event共用，所以使用這個函式判斷是哪種活動
    public GameEventInstanceBase CreateEventInstanceBase(string type)
    {
        if( type == FeatureType.Improve)
        {
            return new GameEventImproveManager();
        }
        if (type == FeatureType.Vacation)
        {
            return new GameEventVacationManager();
        }

        // Any other type, mission included, gets the base class, which is neither a shop event nor
        // an EP event.
        return new GameEventInstanceBase();
    }

    public GameEventInstanceBase GetEventInstance(string eventKey)
    {
        if( eventDic.ContainsKey(eventKey) )
        {
            return eventDic[eventKey];
        }

        return null;
    }

    public Dictionary<string, GameEventInstanceBase> GetEventDic()
    {
        return eventDic;
    }

    // show EventDialog
    public int GetNeedShowEventDialogID()
    {
        GameEventInstanceBase eventInstance;
        // AD dialogs are gathered first, and an opened-window dialog found in the second loop
        // overwrites the result, so opened wins. Within one loop, the last matching entry visited
        // wins. 0 means no dialog is due.
        int eventID = 0;
        //先檢查是否有重疊時間在一起的AD類型的，有的話抓那一無塊顯示
        foreach (KeyValuePair<string,GameEventInstanceBase> kvp in eventDic )
        {
            eventInstance = kvp.Value;

            if (eventInstance.GetIsDuringADEventDialog())
            {
                eventID = eventInstance.GetEventID();
            }
        }

        //再檢查opened是否有活動有的話顯示此無塊活動，有了的話就不顯示了
        foreach (KeyValuePair<string, GameEventInstanceBase> kvp in eventDic)
        {
            eventInstance = kvp.Value;

            if(eventInstance.GetIsDuringOpenedEventDialog())
            {
                eventID = eventInstance.GetEventID();
            }
        }

        return eventID;
    }

    public void SetEverShowEventDialogValue( int eventID )
    {
        GameEventInstanceBase eventInstance;

        foreach (KeyValuePair<string, GameEventInstanceBase> kvp in eventDic)
        {
            eventInstance = kvp.Value;

            // The opened flag is checked before the AD flag, the same precedence as
            // GetNeedShowEventDialogID, and only the first matching instance is marked.
            if (eventID == eventInstance.GetEventID())
            {
                if (eventInstance.GetIsDuringOpenedEventDialog())
                {
                    eventInstance.SetEventDialogEverShowDuringOpened(1);
                    return;
                }
                else if (eventInstance.GetIsDuringADEventDialog())
                {
                    eventInstance.SetEventDialogEverShowDuringAD(1);
                    return;
                }
            }
        }
    }

    // event UI
    public void SetEventUINotice(int value)
    {
        pellaNo.gtVariableTable.SetValue("event_show_notice", value);
    }

    public int GetEventUINotice()
    {
        return pellaNo.gtVariableTable.GetValue("event_show_notice");
    }

    private System.Collections.IEnumerator Polling()
    {
        while (true)
        {
            // If several improve sessions overlap, the first open one found in the dictionary
            // drives the shared stage.
            GameEventInstanceBase eventInstance = GetOpenEventInstance(FeatureType.Improve);
            int openedValue = GameEventImproveManager.GetImproveValue();

            if (eventInstance != null)
            {
                // Only a stage of 0 is raised to 1, so a stage already above 1 is kept.
                if( openedValue == 0 )
                {
                    gtLogger.Log("event to opened : GameEventImproveOpened.WaitRcvFirstCall, eventID: " + eventInstance.GetEventID());

                    GameEventImproveManager.SetImproveValue( 1 );
                    KwGameManager.Instance.MarkForSave(true);
                }

                // Runs once per improve event Id. Variables are reset only when the stored start
                // ID for the type differs from this Id; once SetSameKindGameEverGameStart records
                // it, later passes for the same Id skip the reset.
                if(eventInstance.GetEventID() != improveEventID)
                {
                    improveEventID = eventInstance.GetEventID();

                    if (eventInstance.GetSameKindGameEverGameStart())
                    {
                        gtLogger.Log("event ResetGameVariable when game start, eventID: " + eventInstance.GetEventID());
                        eventInstance.ResetGameVariable();
                        eventInstance.SetSameKindGameEverGameStart();
                    }

                    KwGameManager.Instance.MarkForSave(true);
                    nowEventImproveManager = eventInstance as GameEventImproveManager;
                }
            }
            else
            {
                // With no open improve session, both the stage and the handled Id drop to 0.
                if (openedValue != 0)
                {
                    gtLogger.Log("event to closed : GameEventImproveOpened.Closed, improveEventID: " + improveEventID);

                    improveEventID = 0;
                    GameEventImproveManager.SetImproveValue(0);
                    KwGameManager.Instance.MarkForSave(true);
                }
            }


            // Checks twice a second for as long as the coroutine runs.
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
    }


    public GameEventInstanceBase GetOpenEventInstance(string eventType)
    {
        KwFeatureData data = null;

        foreach (KeyValuePair<string, GameEventInstanceBase> kvp in eventDic)
        {
            data = kvp.Value.GetFeatureData();
            if (data != null && data.Type == eventType)
            {
                if(kvp.Value.GetOpened())
                {
                    return kvp.Value;
                }
            }
        }

        return null;
    }

    public bool CheckEventSceneEnterable(string locationName )
    {
        int enteralbeCount = 0;

        foreach (GameEventInstanceBase eventInstance in eventDic.Values)
        {
            // Only shop events are asked, and the result is true if any of them allows the scene.
            if( !eventInstance.GetShopEvent())
            {
                continue;
            }

            if (eventInstance != null && eventInstance.CheckEventSceneEnterable(locationName))
            {
                enteralbeCount++;
            }
        }

        if (enteralbeCount > 0)
        {
            return true;
        }

        return false;
    }

    public bool CheckAnyOneEventEnterable(string[] locationNameArray, bool testWithEventTag = false )
    {
        int enteralbeCount = 0;

        foreach (GameEventInstanceBase eventInstance in eventDic.Values)
        {
            if (!eventInstance.GetShopEvent())
            {
                continue;
            }

            if (eventInstance != null && eventInstance.CheckAnyOneEventEnterable(locationNameArray, testWithEventTag))
            {
                enteralbeCount++;
            }
        }

        if (enteralbeCount > 0)
        {
            return true;
        }

        return false;
    }

    public bool CheckNormalSceneEventEnterable(string locationName)
    {
        int enteralbeCount = 0;

        foreach (GameEventInstanceBase eventInstance in eventDic.Values)
        {
            if (!eventInstance.GetShopEvent())
            {
                continue;
            }

            if (eventInstance != null && eventInstance.CheckNormalSceneEventEnterable(locationName))
            {
                enteralbeCount++;
            }
        }

        if (enteralbeCount > 0)
        {
            return true;
        }

        return false;
    }

    //可略分別ep、shop enevt
    public int GetOpenedEventID( bool onlyEPEvent = false )
    {
        // Returns the Id of the first open event in dictionary order. With onlyEPEvent, events
        // that are not EP events are skipped. Returns 0 when none is open.
        foreach (GameEventInstanceBase eventInstance in eventDic.Values)
        {
            if (eventInstance == null)
            {
                continue;
            }

            if( !eventInstance.GetOpened() )
            {
                continue;
            }

            if(onlyEPEvent)
            {
                if(!eventInstance.GetEPEvent())
                {
                    continue;
                }
            }

            return eventInstance.GetEventID();
        }
        return 0;
    }

    // 這邊定義會回一個 EP 活動的 feature data
    public KwFeatureData GetOpenedEventFeatureData( bool onlyEPEvent = false )
    {
        // Uses the same selection as GetOpenedEventID but returns the feature data, or null when
        // none is open.
        foreach (GameEventInstanceBase eventInstance in eventDic.Values)
        {
            if (eventInstance == null)
            {
                continue;
            }

            if (!eventInstance.GetOpened())
            {
                continue;
            }

            if (onlyEPEvent)
            {
                if (!eventInstance.GetEPEvent())
                {
                    continue;
                }
            }

            return eventInstance.GetFeatureData();
        }
        return null;
    }

    /// ==========
    /// for dev function
    /// ==========

    // reset
    // 給 dev menu 透過按鈕重置
    public void ResetAllEventVariable()
    {
        // Calls each instance's dev reset. The base version does nothing, so only subclasses that
        // override it change state.
        foreach (KeyValuePair<string, GameEventInstanceBase> kvp in eventDic)
        {
            kvp.Value.TestResetEventVariable();
        }
    }
    
    /// ==========
    /// for get ep
    /// ==========

    public int GetEventValue(string featureType, string valueType)
    {
        // The key is the two strings joined; for example, FeatureType.Improve with
        // GameEventValue.Opened reads "improveopened".
        return pellaNo.gtVariableTable.GetValue(featureType + valueType );
    }

    public void SetEventValue(int newVaue, string featureType, string valueType)
    {
        pellaNo.gtVariableTable.SetValue(featureType + valueType, newVaue);
    }

    public string GetEPName(string featureType)
    {
        // Returns a display label for each feature type, and "EP" for any other type.
        if( featureType == FeatureType.Improve )
        {
            return "LIKE";
        }
        else if ( featureType == FeatureType.Vacation )
        {
            return "モテPボーナス";
        }

        return "EP";
    }
}
