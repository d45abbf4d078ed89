/*
 * Base for one feature event. It holds the KwFeatureData read from master data and uses server
 * time to tell whether the event is in its advertised window or its playable session. Per-event
 * flags are stored in gtVariableTable under keys built from the event's Id or Type. Accessors that
 * need feature data return false, 0 or an empty string, or do nothing, while featureData is null.
 * Scene-entry checks route through the virtual CheckEventSceneEnterable, which answers false here
 * and is given meaning by subclasses. The small classes after it hold type and value name
 * constants and the per-shop settings parsed from params.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameEventInstanceBase
{
    protected KwFeatureData featureData;
    /// <summary>
    /// Both flags default to false. Subclasses that set them in their constructor are counted by
    /// the manager's shop and EP lookups.
    /// </summary>
    protected bool isShopEvent;
    protected bool isEPEvent;

    // for write
    protected bool everCheckResetVariable;

    /// <summary>
    /// Keyed by scene_name from the feature params. Its keys are the set of event scene names that
    /// CheckIsEventScene recognises.
    /// </summary>
    protected Dictionary<string, GameEventShopSettingData> shopSettingDic = new Dictionary<string, GameEventShopSettingData>();

    public GameEventInstanceBase()
    {

    }

    public KwFeatureData GetFeatureData()
    {
        return featureData;
    }

    public void SetShopEvent()
    {
        isShopEvent = true;
    }

    public bool GetShopEvent()
    {
        return isShopEvent;
    }
    
    public void SetEPEvent()
    {
        isEPEvent = true;
    }

    public bool GetEPEvent()
    {
        return isEPEvent;
    }

    public bool GetOpened()
    {
        if (featureData == null)
        {
            return false;
        }

        // The session window is half-open: Session_From already counts as open, and Session_To
        // already counts as closed.
        uint nowTime = KwServerRequest.GetServerTimeStamp();

        if (nowTime >= featureData.Session_From && nowTime < featureData.Session_To)
        {
            return true;
        }

        return false;
    }

    public bool GetIsDuringAD()
    {
        if (featureData == null)
        {
            return false;
        }

        uint nowTime = KwServerRequest.GetServerTimeStamp();

        // Example with From 100, Session_From 200, Session_To 300 and To 400: time 150 or 350 is
        // AD, 250 is opened and not AD, and 400 is neither.
        if (nowTime >= featureData.From && nowTime < featureData.To)
        {
            if(GetOpened())
            {
                return false;
            }

            return true;
        }

        return false;
    }

    public bool GetIsDuringOpenedEventDialog()
    {
        // A dialog is due only while its window holds and its flag is still 0. The setters below
        // store 1 by default.
        if (GetOpened() && GetEventDialogEverShowDuringOpened() == 0)
        {
            return true;
        }

        return false;
    }

    public bool GetIsDuringADEventDialog()
    {
        if (GetIsDuringAD() && GetEventDialogEverShowDuringAD() == 0)
        {
            return true;
        }

        return false;
    }

    public void ResetEverShowEventDialog()
    {
        SetEventDialogEverShowDuringAD(0);
        SetEventDialogEverShowDuringOpened(0);
    }

    public void SetEventDialogEverShowDuringOpened( int value = 1 )
    {
        if (featureData == null)
        {
            return;
        }

        // Stored per event Id, so a new event with a different Id starts with its flags at 0.
        pellaNo.gtVariableTable.SetValue(GetShowEventDialogDuringOpenedValueDefine(), value);
    }

    public int GetEventDialogEverShowDuringOpened()
    {
        if (featureData == null)
        {
            return 0;
        }

        return pellaNo.gtVariableTable.GetValue(GetShowEventDialogDuringOpenedValueDefine());
    }

    public void SetEventDialogEverShowDuringAD(int value = 1)
    {
        if (featureData == null)
        {
            return;
        }

        pellaNo.gtVariableTable.SetValue(GetShowEventDialogDuringADValueDefine(), value);
    }

    public int GetEventDialogEverShowDuringAD()
    {
        if (featureData == null)
        {
            return 0;
        }

        return pellaNo.gtVariableTable.GetValue(GetShowEventDialogDuringADValueDefine());
    }

    public string GetShowEventDialogDuringOpenedValueDefine()
    {
        if (featureData == null)
        {
            return string.Empty;
        }

        // Id 12 gives the key "ShowEventDialogDuringOpened12".
        return "ShowEventDialogDuringOpened" + featureData.Id;
    }

    public string GetShowEventDialogDuringADValueDefine()
    {
        if (featureData == null)
        {
            return string.Empty;
        }

        return "ShowEventDialogDuringAD" + featureData.Id;
    }

    public int GetEventID()
    {
        if (featureData == null)
        {
            return 0;
        }

        return featureData.Id;
    }

    public string GetEventType()
    {
        if (featureData == null)
        {
            return string.Empty;
        }
        return featureData.Type;
    }

    public string GetFeatureKey()
    {
        if (featureData == null)
        {
            return string.Empty;
        }
        return featureData.Key;
    }

    public string GetFeatureTitle()
    {
        if (featureData == null)
        {
            return string.Empty;
        }
        return featureData.Title;
    }

    public bool GetSameKindGameEverGameStart()
    {
        if (featureData == null)
        {
            return false;
        }

        // True when the stored start ID for this event's Type differs from this event's Id. It
        // stays true until SetSameKindGameEverGameStart records this Id.
        if (GetEventStartID() != featureData.Id)
        {
            return true;
        }

        return false;
    }

    public virtual void ResetGameVariable()
    {

    }

    public int GetEventStartID()
    {
        if (featureData == null)
        {
            return 0;
        }

        // One slot per Type, for example "event_start_improve", holding the Id of the last event
        // of that type that was recorded.
        return pellaNo.gtVariableTable.GetValue("event_start_" + featureData.Type);
    }

    public void SetSameKindGameEverGameStart()
    {
        SetEvevntStartID();
    }

    private void SetEvevntStartID()
    {
        if (featureData == null)
        {
            return;
        }

        pellaNo.gtVariableTable.SetValue("event_start_" + featureData.Type, featureData.Id);
    }

    public void ResetEventStartID()
    {
        if (featureData == null)
        {
            return;
        }

        pellaNo.gtVariableTable.SetValue("event_start_" + featureData.Type, 0);
    }

    // change scene

    public string GetEventSceneName(string locationName)
    {
        // Appends GameEventManager.EventTag, so "shop" becomes "shop_event".
        return locationName + GameEventManager.EventTag;
    }

    public bool CheckNormalSceneEventEnterable(string locationName)
    {
        return CheckEventSceneEnterable(GetEventSceneName(locationName));
    }

    public virtual bool CheckEventSceneEnterable(string locationName)
    {
        return false;
    }

    public bool CheckIsEventScene(string locationName)
    {
        if(shopSettingDic == null)
        {
            return false;
        }

        if (shopSettingDic.ContainsKey(locationName))
        {
            return true;
        }

        return false;
    }

    public GameEventShopSettingData GetShopDataByID( int shopID )
    {
        if(shopSettingDic == null)
        {
            return null;
        }

        // Scans linearly and returns the first setting with the given id, or null if none matches.
        foreach (KeyValuePair<string, GameEventShopSettingData> kvp in shopSettingDic)
        {
            if( kvp.Value.shopID == shopID )
            {
                return kvp.Value;
            }
        }
        return null;
    }
    
    public bool CheckEnterable(string locationName)
    {
        // Scenes not configured for this event are always enterable. Configured scenes depend on
        // the subclass's CheckEventSceneEnterable.
        if (CheckIsEventScene(locationName))
        {
            if (CheckEventSceneEnterable(locationName))
            {
                return true;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true at the first name that passes, after optionally turning each name into its
    /// event scene name. Null or empty input answers false.
    /// </summary>
    public bool CheckAnyOneEventEnterable(string[] locationNameArray, bool testWithEventTag = false )
    {
        if (locationNameArray == null)
        {
            return false;
        }
        if (locationNameArray.Length == 0)
        {
            return false;
        }

        string checkedName;
        foreach (string locationName in locationNameArray)
        {
            checkedName = locationName;

            if (testWithEventTag)
            {
                checkedName = GetEventSceneName(locationName);
            }

            if (CheckEventSceneEnterable(checkedName))
            {
                return true;
            }
        }

        return false;
    }

    public virtual void Initialize()
    {
        
    }

    public virtual bool CheckNeedUpdateStatus()
    {
        return false;
    }

    public virtual void TestResetEventVariable()
    {

    }

    public virtual void PrintVariables()
    {

    }
    public virtual void ReadFeatureData(KwFeatureData _data)
    {
        featureData = _data;
    }

    public virtual void PollingProcess()
    {
    }

    public virtual void ParseFeatureStatus(Dictionary<string, object> data)
    {
        
    }
}

/// <summary>
/// Values compared against KwFeatureData.Type.
/// </summary>
public class FeatureType
{
    public const string Gacha = "gacha";
    public const string Mission = "mission";
    public const string Improve = "improve";
    public const string Vacation = "vacation";
    public const string Team = "team";
}

/// <summary>
/// Suffixes that GameEventManager's GetEventValue and SetEventValue join to a feature type.
/// </summary>
public class GameEventValue
{
    public const string Opened = "opened";
    public const string ShowDialogPreAd = "showdialogpread";
    public const string ShowDialogNowAd = "showdialognowad";
}

/// <summary>
/// Per-shop settings from the params: scene name, id, group and the list of regularness steps.
/// </summary>
public class GameEventShopSettingData
{
    public string sceneName;
    public int shopID;
    public int group;
    public List<GameEventShopRegularnessData> regularnessList = new List<GameEventShopRegularnessData>();

    public GameEventShopSettingData( string _sceneName )
    {
        sceneName = _sceneName;
    }

    public bool CheckLvEnterable( int regularnessLv )
    {
        // Only the level counts: any level of 2 or more passes, whatever regularnessList holds.
        if (regularnessLv >= 2)
        {
            return true;
        }

        return false;
    }

    public bool CheckPointEnterable(int regularnessPoint)
    {
        if(regularnessList == null)
        {
            return false;
        }

        // Uses the first step whose regularness is 2. With steps (1, 10) and (2, 30), a point of
        // 25 fails and a point of 30 passes. Without a regularness-2 step the answer is false.
        foreach(GameEventShopRegularnessData step in regularnessList )
        {
            if(step.regularness == 2)
            {
                if (regularnessPoint < step.point)
                {
                    return false;
                }

                return true;
            }
        }

        return false;

    }

    public int GetMaxPoint()
    {
        if (regularnessList == null)
        {
            return 0;
        }

        // Because it starts from 0, an empty list, or a list with only negative points, yields 0.
        int maxValue = 0;
        foreach (GameEventShopRegularnessData step in regularnessList)
        {
            if( step.point > maxValue )
            {
                maxValue = step.point;
            }
        }

        return maxValue;
    }
}
