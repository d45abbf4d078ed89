/*
 * A vacation-type event that reads only the scene name and id of each shop from its params, and
 * keeps its own stage value under "event_vacation".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Stage values 0, 1 and 10 for the vacation event.
/// </summary>
public class GameEventVacationOpened
{
    public const int Closed = 0;
    public const int WaitRcvFirstCall = 1;
    public const int NormalState = 10;
}

public class GameEventVacationManager : GameEventInstanceBase
{
    // opened
    private int openedVaue;

    public GameEventVacationManager()
    {
        SetShopEvent();
        SetEPEvent();
    }
    
    //這個 eventKind 要固定更新什麼
    public override void PollingProcess()
    {
        
    }

    public int GetOpenedValue()
    {
        return pellaNo.gtVariableTable.GetValue("event_vacation");
    }

    public void SetOpenedValue(int value)
    {
        pellaNo.gtVariableTable.SetValue("event_vacation", value);
    }

    public void CheckEventOpened()
    {

    }

    // read params
    public override void ReadFeatureData(KwFeatureData _data)
    {
        // Group, regularness steps and an id-to-scene map are not read here.
        // CheckEventSceneEnterable keeps the base answer of false, so scenes configured here count
        // as event scenes that cannot be entered. A repeated scene_name makes Add throw.
        featureData = _data;

        if (featureData.Params != null)
        {
            Dictionary<string, object> params_ = featureData.Params;
            if (params_.ContainsKey("shops"))
            {
                GameEventShopSettingData shopSettingCell;

                object shopSettingValue = params_["shops"];

                foreach (Dictionary<string, object> meat in (Dictionary<string, object>[])shopSettingValue)
                {
                    shopSettingCell = new GameEventShopSettingData(Convert.ToString(meat["scene_name"]));
                    shopSettingCell.shopID = Convert.ToInt32(meat["id"]);

                    shopSettingDic.Add(shopSettingCell.sceneName, shopSettingCell);
                }
            }
        }
    }

}
