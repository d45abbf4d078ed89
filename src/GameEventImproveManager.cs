/*
 * Tracks one improve-type event. Shop settings come from the feature params, each shop's
 * regularness level and point come from the server status reply, and progress flags are kept in
 * the shared gtVariableTable. ReadFeatureData must run first, because it fills shopSettingDic and
 * the id-to-scene map that ParseFeatureStatus needs to place server shop entries. UpdateStatus
 * fetches the reply and hands it to ParseFeatureStatus. The single "event_improve" variable works
 * as a stage value: 0 while no improve session is open, 1 once one is, and above 1 once the start
 * is accepted. CheckEventSceneEnterable reads that stage together with the session window and the
 * server shop level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameEventImproveManager : GameEventInstanceBase
{
    private int eventPlanNum;
    private int current_ep;

    /// <summary>
    /// Marks the instance as both a shop event and an EP event, so the manager's scene checks and
    /// its EP-only lookups include it.
    /// </summary>
    public GameEventImproveManager()
    {
        SetShopEvent();
        SetEPEvent();
    }

    // 只有此單一時間控制執行 eventKind 內容
    public override void Initialize()
    {
        
    }
    // PollingProcess
    public override void PollingProcess()
    {
    }

    /// <summary>
    /// Logs the stage value and start ID, then the stored status and invite-call variables of each
    /// configured shop, then the server level and point of each shop received so far, and last the
    /// two dialog flags.
    /// </summary>
    public override void PrintVariables()
    {
        gtLogger.Log("event_improve: " + GetImproveValue() + ", event_start: " + GetEventStartID());

        foreach(KeyValuePair<string, GameEventShopSettingData> kvp in shopSettingDic)
        {
            GameEventShopSettingData data = kvp.Value;

            gtLogger.Log("id: "+data.shopID+" , name: "+ data.sceneName+", status: "+GetShopStatus(data.shopID)+ ", InviteCallStatus: " + GetShopInviteCallStatus(data.shopID));
        }

        foreach (KeyValuePair<string, GameEventShopData> kvp in shopDic)
        {
            GameEventShopData data = kvp.Value;

            gtLogger.Log("id: " + data.shopID+" , name: " + data.sceneName+ ", Lv: " + data.regularnessLv + ", Point: " + data.regularnessPoint);
        }

        gtLogger.Log("eventid: "+GetEventID()+",AD: "+ GetEventDialogEverShowDuringAD() + " , Opened: " + GetEventDialogEverShowDuringOpened());
    }


    // 下面為各 type 原本就有的功能或特別需求處理

    // for shop
    public int GetShopStatus(int shopID)
    {
        // Keys are built by appending the shop ID, so shop 5 reads "event_improve_store_id5". The
        // status, point and invite-call variables of one shop use three different prefixes.
        return pellaNo.gtVariableTable.GetValue("event_improve_store_id" + shopID.ToString());
    }

    public void SetShopStatus(int shopID, int value)
    {
        pellaNo.gtVariableTable.SetValue("event_improve_store_id" + shopID.ToString(), value);
    }

    public int GetShopPoint(int shopID)
    {
        // ParseFeatureStatus copies the server point into this variable, and ResetGameVariable
        // sets it to 0.
        return pellaNo.gtVariableTable.GetValue(GetShopPointDefine(shopID));
    }

    public void SetShopPoint(int shopID, int point)
    {
        gtLogger.Log("SetShopPoint id: " + shopID + " , point: " + point);

        pellaNo.gtVariableTable.SetValue(GetShopPointDefine(shopID), point);
    }

    public string GetShopPointDefine(int shopID)
    {
        return "event_improve_storeship_id" + shopID.ToString();
    }

    public void SetShopInviteCallStatus(int shopID, int status)
    {
        gtLogger.Log("SetShopInviteCallStatus id: " + shopID + " , status: " + status);
        pellaNo.gtVariableTable.SetValue(GetShopInviteCallStatusDefine(shopID), status);
    }

    public int GetShopInviteCallStatus(int shopID)
    {
        return pellaNo.gtVariableTable.GetValue(GetShopInviteCallStatusDefine(shopID));
    }

    public string GetShopInviteCallStatusDefine(int shopID)
    {
        return "event_improve_call_store_id" + shopID.ToString();
    }

    public override bool CheckEventSceneEnterable(string locationName)
    {
        // The checks below must all pass, in this order. The scene must be configured in the
        // params. The stage must be above 0. The session window must be open with the stage above
        // 1. The server must have sent data for this shop. Before the first ParseFeatureStatus,
        // shopDic is empty, so every scene answers false.
        if (!CheckIsEventScene(locationName))
        {
            return false;
        }

        if (!GetImproveOpened())
        {
            return false;
        }

        if (!GetImproveAccpetedStart())
        {
            return false;
        }

        if (!shopDic.ContainsKey(locationName))
        {
            return false;
        }

        if (!shopDic.ContainsKey(locationName))
        {
            return false;
        }

        GameEventShopData shopData = shopDic[locationName];
        // CheckIsEventScene has already confirmed that this key is in shopSettingDic. The level
        // test ignores the setting's step list: CheckLvEnterable passes any level of 2 or more, so
        // a shop the server reports at level 1 stays closed.
        GameEventShopSettingData shopSettingData = shopSettingDic[locationName];
        if (shopSettingData.CheckLvEnterable(shopData.regularnessLv))
        {
            return true;
        }

        return false;
    }

    public override void ResetGameVariable()
    {
        // While the session is open the stage drops back to 1, not 0. A reset event therefore
        // still counts as opened, but no longer as accepted.
        if (GetOpened())
        {
            SetImproveValue(1);
        }
        else
        {
            SetImproveValue(0);
        }

        // Only the stored variables of configured shops are set to 0. The in-memory shopDic keeps
        // the last levels received from the server.
        foreach (KeyValuePair<string, GameEventShopSettingData> kvp in shopSettingDic)
        {
            GameEventShopSettingData shopSettingData = kvp.Value;
            SetShopInviteCallStatus(shopSettingData.shopID, 0);
            SetShopPoint(shopSettingData.shopID, 0);
            SetShopStatus(shopSettingData.shopID, 0);
        }
    }

    // for dev function
    public override void TestResetEventVariable()
    {
        // After the game variables, it clears the dialog flags and the recorded start ID, so later
        // checks treat this event as never shown and never started, and then calls MarkForSave.
        ResetGameVariable();
        // show dialog again
        ResetEverShowEventDialog();

        // has game start
        ResetEventStartID();

        KwGameManager.Instance.MarkForSave(true);
    }

    // for feature data
    private Dictionary<string, GameEventShopData> shopDic = new Dictionary<string, GameEventShopData>();
    /// <summary>
    /// Maps the params' shop id to its scene_name, so that server entries, which carry only
    /// shop_id, can be matched to a scene. shopDic above is keyed by scene name and is filled only
    /// from the server reply.
    /// </summary>
    private Dictionary<int, string> shopIDToSceneNameDic = new Dictionary<int, string>();
    /// <summary>
    /// Static and stored under one fixed key, so every improve instance and the manager's Polling
    /// share the same stage value.
    /// </summary>
    public static int GetImproveValue()
    {
        return pellaNo.gtVariableTable.GetValue("event_improve");
    }

    public static void SetImproveValue( int value )
    {
        gtLogger.Log("set event_improve: " + value);
        pellaNo.gtVariableTable.SetValue("event_improve", value);
    }

    public bool GetImproveOpened()
    {
        if (GetImproveValue() > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only while the session window is open and the stage is at least 2. A stage of 1 counts
    /// as opened but not yet accepted.
    /// </summary>
    public bool GetImproveAccpetedStart()
    {
        if(!GetOpened())
        {
            return false;
        }

        if (GetImproveValue() > 1)
        {
            return true;
        }

        return false;
    }

    public string GetSceneNameByID(int id)
    {
        // Returns an empty string for an unknown id. ParseFeatureStatus uses this to skip shops
        // that the params never configured.
        if(shopIDToSceneNameDic.ContainsKey(id))
        {
            return shopIDToSceneNameDic[id];
        }

        return string.Empty;
    }

    // read params
    public override void ReadFeatureData(KwFeatureData _data)
    {
        // Both "shops" and each "regularness_step" must arrive as real Dictionary<string,
        // object>[] arrays, or the casts throw InvalidCastException. A repeated scene_name or id
        // makes Add throw ArgumentException partway through the list.
        featureData = _data;

        if (featureData.Params != null)
        {
            Dictionary<string, object> featureParams = featureData.Params;
            if (featureParams.ContainsKey("shops"))
            {
                GameEventShopSettingData shopSettingCell;
                GameEventShopRegularnessData regularnessData;

                object shopSettingValue = featureParams["shops"];

                foreach (Dictionary<string, object> shopEntry in (Dictionary<string, object>[])shopSettingValue)
                {
                    shopSettingCell = new GameEventShopSettingData(Convert.ToString(shopEntry["scene_name"]));
                    shopSettingCell.shopID = Convert.ToInt32(shopEntry["id"]);
                    shopSettingCell.group = Convert.ToInt32(shopEntry["group"]);

                    object regularnessStepArr = shopEntry["regularness_step"];
                    shopSettingCell.regularnessList = new List<GameEventShopRegularnessData>();
                    foreach (Dictionary<string, object> stepEntry in (Dictionary<string, object>[])regularnessStepArr)
                    {
                        regularnessData = new GameEventShopRegularnessData(Convert.ToInt32(stepEntry["regularness"]), Convert.ToInt32(stepEntry["value"]));
                        shopSettingCell.regularnessList.Add(regularnessData);
                    }

                    shopSettingDic.Add(shopSettingCell.sceneName, shopSettingCell);
                    shopIDToSceneNameDic.Add(shopSettingCell.shopID, shopSettingCell.sceneName);
                }
            }
        }
    }

    //After use API Parseserver Data
    public override void ParseFeatureStatus(Dictionary<string, object> data)
    {
        if (data == null)
            return;

        if (data.ContainsKey("current_ep"))
        {
            current_ep = Convert.ToInt32(data["current_ep"]);
        }

        if (data.ContainsKey("shops"))
        {
            // The as operator yields null for a value that is not an array, which sends control to
            // the log branch. The later cast needs the array's runtime type to be
            // Dictionary<string, object>[].
            object[] shopsData = data["shops"] as object[];
            if (shopsData != null && shopsData.Length > 0)
            {
                GameEventShopData cell;

                int id = 0;
                int lv = 0;
                int point = 0;
                string sceneName = string.Empty;

                foreach (Dictionary<string, object> shopEntry in (Dictionary<string, object>[])shopsData)
                {
                    // id is set back to 0 for each entry, so a missing shop_id maps to 0 rather
                    // than to the previous shop's id.
                    id = 0;
                    if (shopEntry.ContainsKey("shop_id"))
                    {
                        id = Convert.ToInt32(shopEntry["shop_id"]);
                    }

                    sceneName = GetSceneNameByID(id);

                    if (sceneName == string.Empty)
                        continue;

                    // Unlike shop_id, these two keys are read without a check, so an entry missing
                    // either one throws KeyNotFoundException.
                    lv = Convert.ToInt32(shopEntry["regularness_lv"]);
                    point = Convert.ToInt32(shopEntry["regularness_point"]);

                    // An existing cell is updated in place; a new cell is added after
                    // SetShopPoint. For example, shop_id 3 configured as scene "sceneA" with lv 2
                    // and point 40 leaves shopDic["sceneA"] at level 2 and
                    // "event_improve_storeship_id3" at 40.
                    if(shopDic.ContainsKey(sceneName))
                    {
                        cell = shopDic[sceneName];
                        cell.regularnessLv = lv;
                        cell.regularnessPoint = point;
                    }
                    else
                    {
                        cell = new GameEventShopData(sceneName, id, lv , point);
                    }

                    SetShopPoint(cell.shopID, point);

                    if (!shopDic.ContainsKey(sceneName))
                        shopDic.Add(sceneName, cell);
                }

                // Save is requested once per non-empty reply, after the loop, even when every
                // entry was skipped.
                KwGameManager.Instance.MarkForSave(true);
            }
            else
            {
                gtLogger.Log("ParseFeatureStatus,shopsData length == 0");
            }
        }
    }

    //Call Server API
    public override bool CheckNeedUpdateStatus()
    {
        // Asks the server for status only once the stage is above 1 within the open session.
        if (!GetImproveAccpetedStart())
        {
            return false;
        }

        return true;
    }

    public void UpdateStatus()
    {
        // UpdateStatus itself needs only a stage above 0, a looser gate than CheckNeedUpdateStatus
        // uses.
        if (!GetImproveOpened())
            return;

        gtLogger.Log("do event improve UpdateStatus");

        // The loading overlay shown here is hidden again in each of the three callbacks, so
        // success, error response and exception all clear it.
        HudController.GetInstance().LoadingObj.gameObject.SetActive(true);

        GameEventService.Instance.GetFeatureStatus(GetFeatureKey(),
         delegate (Dictionary<string, object> serverData)
         {
             HudController.GetInstance().LoadingObj.gameObject.SetActive(false);

             if (serverData != null )
             {
                 gtLogger.Log("Improve UpdateStatus, Have data");
                 // A null dictionary, which includes a reply whose content is not a dictionary,
                 // only logs and leaves shopDic unchanged.
                 ParseFeatureStatus(serverData);
             }
             else
             {
                 gtLogger.Log("Improve UpdateStatus, Have no data");
             }
         }, delegate (KwServerResponse err) {
             HudController.GetInstance().LoadingObj.gameObject.SetActive(false);

            gtLogger.Log("Improve UpdateStatus, Error");
            HudController.GetInstance().ShowErrorMsgDialog(err);

        }, delegate (Exception e)
        {
            HudController.GetInstance().LoadingObj.gameObject.SetActive(false);

            gtLogger.Log("Improve UpdateStatus, Exceptio");
            HudController.GetInstance().ShowExceptionMsgDialog(e);
        }
       );
    }

}
