/*
 * Loads the game's master data, either from a server response or from cached files, and publishes
 * it as static tables on KwMasterData. The server path parses one JSON text twice in parallel:
 * JsonFx produces a dictionary for ParseMasterData, and SimpleJSON produces a tree for the quest,
 * task and project importers. A countdown of pending jobs decides when the coroutine moves on.
 * After completion the dictionary is split into three files, which LoadMasterData reads back and
 * InitializerMasterDataFromCache consumes. The shared static progress value is updated from worker
 * threads and importer callbacks as each stage ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine;

public class KwMasterDataHandler
{
    /// <summary>
    /// Number of jobs the cache path waits for, used as the denominator of progress; only
    /// InitializerMasterDataFromCache sets it.
    /// </summary>
    private static int maxThreadCount;
    /// <summary>
    /// Jobs still running in the cache path, counted down by UpdateThreadCount and polled by the
    /// coroutine until it reaches zero.
    /// </summary>
    private static int threadCount;

    /// <summary>
    /// Load progress from 0 to 1, written from worker threads and importer callbacks while either
    /// initializer runs.
    /// </summary>
    public static float progress = 0f;

    /// <summary>
    /// Top-level keys moved out of the master dictionary when saving; all but "task" go to the
    /// scenario file and "task" goes to its own file.
    /// </summary>
    private static string[] scenarioJsonKeyArray = new string[] { "chat", "quest", "task", "project_definition", "project_prefix", "project_role" };

    /// <summary>
    /// Turns an already decoded response object back into JSON text, because both parsers in
    /// InitializeMasterData take a string. It then runs that coroutine through KwGameManager and
    /// yields until it ends.
    /// </summary>
    public static IEnumerator InitializeMasterDataFromServerResponse(object jsonContent, Action onComplete)
    {
        string json = MiniJSON.Json.Serialize(jsonContent, false);
        yield return KwGameManager.BeginCoroutine(InitializeMasterData(json, onComplete));
    }

    /// <summary>
    /// Server path. jsonString must have every key ParseMasterData casts and every key in
    /// scenarioJsonKeyArray. onComplete runs once all five jobs have finished, and the text is
    /// saved to disk afterwards.
    /// </summary>
    public static IEnumerator InitializeMasterData(string jsonString, Action onComplete)
    {
        // Countdown of five jobs: the SimpleJSON parse, ParseMasterData, and the three importer
        // callbacks. Each job lowers it by one.
        int pending = 5;
        SimpleJSON.JSONClass data = null;
        // SimpleJSON parses the full text for the importers, in parallel with the JsonFx parse.
        // Its decrement and the parse thread's decrement are atomic, as both threads write the
        // shared local.
        Thread scenarioThread = new Thread(() =>
        {
            data = SimpleJSON.JSON.Parse(jsonString).AsObject;
            Interlocked.Decrement(ref pending);
        });
        scenarioThread.Start();

        Dictionary<string, object> jsonDict = null;
        // Cleared by the JsonFx thread once jsonDict is assigned, so the coroutine knows it can
        // start ParseMasterData.
        bool deserializing = true;
        new Thread(() =>
        {
            jsonDict = JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(jsonString);
            deserializing = false;
        }) { Priority = System.Threading.ThreadPriority.Highest }.Start();

        // Polls once per frame so the main thread keeps rendering while the JsonFx parse runs.
        while (deserializing)
        {
            yield return new WaitForEndOfFrame();
        }

        // Starts only after jsonDict exists, because ParseMasterData reads it. It sets progress to
        // 0.5 when the static tables are filled.
        Thread parse = new Thread(() =>
        {
            ParseMasterData(jsonDict);
            progress = 0.5f;
            Interlocked.Decrement(ref pending);
        });
        parse.Start();

        // Leaves the loop when pending drops from 5 to 3. That needs both the SimpleJSON parse and
        // ParseMasterData to be done, so data is set before the importers get it.
        while (pending > 3)
        {
            yield return new WaitForEndOfFrame();
        }

        // The three importers all receive the same SimpleJSON tree, and each signals completion
        // through its callback.
        gtStaticComponent<QuestImporter>.Instance.ImportDataByMaster(data, () =>
        {
            // Uses the count before this callback's decrement. If the callbacks run one after
            // another, pending is 3, 2 and then 1, so progress reads 0.7, 0.8 and then 0.9.
            progress = 0.7f + (3 - pending) * 0.1f;
            Interlocked.Decrement(ref pending);
        });
        gtStaticComponent<gtTaskManager>.Instance.LoadTaskDataByMaster(data, () =>
        {
            progress = 0.7f + (3 - pending) * 0.1f;
            Interlocked.Decrement(ref pending);
        });
        gtStaticComponent<gtProjectManager>.Instance.ImportProjectDataByMaster(data, () =>
        {
            progress = 0.7f + (3 - pending) * 0.1f;
            Interlocked.Decrement(ref pending);
        });

        // Reaches zero only after all three importer callbacks have fired.
        while (pending > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        // onComplete runs before the save. Saving afterwards is possible because ParseMasterData
        // finished with jsonDict before pending could reach zero, so removing keys from it no
        // longer affects parsing.
        if (onComplete != null)
        {
            onComplete();
        }
        SaveMasterData(jsonDict);
    }

    /// <summary>
    /// Decrements the shared counter and recomputes progress as the share of finished jobs. With
    /// maxThreadCount 6, after two jobs progress is (6 - 4) / 6, about 0.33.
    /// </summary>
    private static void UpdateThreadCount()
    {
        // Atomic, as it runs from several threads.
        Interlocked.Decrement(ref threadCount);
        progress = (float)(maxThreadCount - threadCount) / (float)maxThreadCount;
    }

    /// <summary>
    /// Cache path, fed by what LoadMasterData returns. The scenario text drives the quest and
    /// project importers, and the task text drives the task manager, mirroring how SaveMasterData
    /// split them. Nothing is saved at the end.
    /// </summary>
    public static IEnumerator InitializerMasterDataFromCache(Dictionary<string, object> jsonDict, string scenarioJson, string taskJson, Action onComplete)
    {
        // Six jobs: three parse threads and three importer callbacks, each of which calls
        // UpdateThreadCount exactly once.
        maxThreadCount = 6;
        threadCount = maxThreadCount;
        bool parsingScenario = true;
        bool parsingTask = true;
        SimpleJSON.JSONClass data = null;
        SimpleJSON.JSONClass taskData = null;

        // ParseMasterData runs in parallel with the two SimpleJSON parses here, because the cached
        // master dictionary is already decoded.
        Thread parse = new Thread(() =>
        {
            ParseMasterData(jsonDict);
            UpdateThreadCount();
        });
        parse.Start();

        Thread parseScenario = new Thread(() =>
        {
            data = SimpleJSON.JSON.Parse(scenarioJson).AsObject;
            parsingScenario = false;
            UpdateThreadCount();
        });
        parseScenario.Start();

        Thread parseTask = new Thread(() =>
        {
            taskData = SimpleJSON.JSON.Parse(taskJson).AsObject;
            parsingTask = false;
            UpdateThreadCount();
        });
        parseTask.Start();

        // The quest and project importers need only the scenario tree, so they start as soon as it
        // exists, without waiting for the task parse.
        while (parsingScenario)
        {
            yield return new WaitForEndOfFrame();
        }

        gtStaticComponent<QuestImporter>.Instance.ImportDataByMaster(data, () => UpdateThreadCount());
        gtStaticComponent<gtProjectManager>.Instance.ImportProjectDataByMaster(data, () => UpdateThreadCount());

        // The task manager is the only consumer of taskData, so it waits for that parse alone.
        while (parsingTask)
        {
            yield return new WaitForEndOfFrame();
        }

        gtStaticComponent<gtTaskManager>.Instance.LoadTaskDataByMaster(taskData, () => UpdateThreadCount());

        // Ends when all six jobs, including ParseMasterData, have called UpdateThreadCount.
        while (threadCount > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Splits the master dictionary into three files under RootDirectory + "/b", each named "."
    /// plus the hash of "master", "scenario" or "task". The master file is written as the
    /// dictionary itself, and the other two as MiniJSON text.
    /// </summary>
    private static void SaveMasterData(Dictionary<string, object> jsonDict)
    {
        Dictionary<string, object> scenarioDict = new Dictionary<string, object>();
        Dictionary<string, object> taskDict = new Dictionary<string, object>();
        // Moves each scenario key out of jsonDict, so the master file holds none of them. A
        // missing key throws KeyNotFoundException, and then no file is written.
        foreach (string key in scenarioJsonKeyArray)
        {
            scenarioDict.Add(key, jsonDict[key]);
            jsonDict.Remove(key);
        }
        // Moves "task" from the scenario dictionary into its own, so the scenario file keeps the
        // other five keys.
        taskDict.Add("task", scenarioDict["task"]);
        scenarioDict.Remove("task");

        string directory = AssetDownloader.Instance.RootDirectory + "/b";
        gtFileManager.WriteObject(directory, "." + gtHelpers.Hash("master"), jsonDict);
        gtFileManager.WriteObject(directory, "." + gtHelpers.Hash("scenario"), MiniJSON.Json.Serialize(scenarioDict, false));
        gtFileManager.WriteObject(directory, "." + gtHelpers.Hash("task"), MiniJSON.Json.Serialize(taskDict, false));
    }

    /// <summary>
    /// Reads the three files written by SaveMasterData. It returns false if any read reports
    /// failure through its error callback. A file whose content is not of the expected type yields
    /// null through "as" without changing the result.
    /// </summary>
    public static bool LoadMasterData(string path, out Dictionary<string, object> master, out string scenario, out string task)
    {
        bool result = true;
        Dictionary<string, object> loadedMaster = null;
        string loadedScenario = null;
        string loadedTask = null;

        // Each read's success callback stores its value in a local, and its failure callback only
        // clears result, so one missing file does not stop the other reads.
        gtFileManager.ReadObject(path, "." + gtHelpers.Hash("master"),
            (object obj) => { loadedMaster = obj as Dictionary<string, object>; },
            () => { result = false; });
        gtFileManager.ReadObject(path, "." + gtHelpers.Hash("scenario"),
            (object obj) => { loadedScenario = obj as string; },
            () => { result = false; });
        gtFileManager.ReadObject(path, "." + gtHelpers.Hash("task"),
            (object obj) => { loadedTask = obj as string; },
            () => { result = false; });

        // The out values are copied from the locals after all three calls, so they hold whatever
        // the callbacks had set by then.
        master = loadedMaster;
        scenario = loadedScenario;
        task = loadedTask;
        return result;
    }

    /// <summary>
    /// Replaces every static table on KwMasterData from the decoded dictionary. Each key is cast to
    /// an array of dictionaries, so a missing key throws KeyNotFoundException and any other shape
    /// throws InvalidCastException. Either one stops the tables that come later from being
    /// refreshed.
    /// </summary>
    private static void ParseMasterData(Dictionary<string, object> jsonDict)
    {
        Dictionary<string, object>[] rankJson = (Dictionary<string, object>[])jsonDict["rank"];
        KwMasterData.LstRankData = new List<KwRankingData>(GetRankingData(rankJson));

        Dictionary<string, object>[] levelJson = (Dictionary<string, object>[])jsonDict["level"];
        KwMasterData.LstLevelData = new List<KwLevelData>(GetLevelData(levelJson));

        Dictionary<string, object>[] friendshipJson = (Dictionary<string, object>[])jsonDict["friendship"];
        KwMasterData.LstFriendshipData = new List<KwFriendshipData>(GetFriendshipData(friendshipJson));

        Dictionary<string, object>[] favoriteshipJson = (Dictionary<string, object>[])jsonDict["favoriteship"];
        KwMasterData.LstFavoriteData = new List<KwFavoriteshipData>(GetFavoriteShipData(favoriteshipJson));

        Dictionary<string, object>[] questWeightJson = (Dictionary<string, object>[])jsonDict["quest_weight"];
        KwMasterData.LstLotWeightData = GetLotWeightData(questWeightJson);

        Dictionary<string, object>[] packageJson = (Dictionary<string, object>[])jsonDict["package"];
        KwMasterData.LstPackageData = GetPackageData(packageJson);

        Dictionary<string, object>[] mapJson = (Dictionary<string, object>[])jsonDict["map"];
        KwMasterData.LstMapData = new List<KwMapData>(GetMapData(mapJson));

        Dictionary<string, object>[] avatarJson = (Dictionary<string, object>[])jsonDict["avatar"];
        // The id-keyed tables are recreated empty before they are filled, because the Initialize
        // helpers Add into them and would otherwise hit ids from an earlier load.
        KwMasterData.LstAvatarData = new Dictionary<int, KwAvatarData>();
        InitializeAvatarData(avatarJson);

        Dictionary<string, object>[] interiorJson = (Dictionary<string, object>[])jsonDict["interior"];
        KwMasterData.LstInteriorData = new Dictionary<int, KwInteriorData>();
        InitializeInteriorData(interiorJson);

        // One shop array fills four tables, split by item type in InitializeShopData.
        Dictionary<string, object>[] shopJson = (Dictionary<string, object>[])jsonDict["shop"];
        KwMasterData.LstAvatarShopData = new Dictionary<int, KwShopItemData>();
        KwMasterData.LstInteriorShopData = new Dictionary<int, KwShopItemData>();
        KwMasterData.LstEnergyShopData = new Dictionary<int, KwShopItemData>();
        KwMasterData.LstCashShopData = new Dictionary<int, KwShopItemData>();
        InitializeShopData(shopJson);

        Dictionary<string, object>[] npcJson = (Dictionary<string, object>[])jsonDict["npc"];
        KwMasterData.LstNPCData = new Dictionary<int, KwNPCData>();
        InitializeNPCData(npcJson);

        // The FAQ entries are built into a flat list first, then grouped into a tree by
        // ProcessHelpData.
        Dictionary<string, object>[] faqJson = (Dictionary<string, object>[])jsonDict["faq"];
        ProcessHelpData(GetHelpDataFromMasterData(faqJson));

        Dictionary<string, object>[] featureJson = (Dictionary<string, object>[])jsonDict["feature"];
        KwMasterData.LstFeatureData = new Dictionary<int, KwFeatureData>();
        InitializeFeatureDataFromMasterData(featureJson);

        Dictionary<string, object>[] randomAvatarJson = (Dictionary<string, object>[])jsonDict["randomavatar"];
        KwMasterData.LstAvatarRandom = new List<KwAvatarRandom>(GetAvatarRandomFromMasterData(randomAvatarJson));

        Dictionary<string, object>[] photoBoothJson = (Dictionary<string, object>[])jsonDict["photobooth"];
        KwMasterData.LstPhotoBoothData = new Dictionary<int, KwPhotoBoothData>();
        InitializePhotoBoothData(photoBoothJson);
    }

    /// <summary>
    /// Same pattern as the other list builders: parses each entry in array order and skips null
    /// entries, so the result can be shorter than the input.
    /// </summary>
    private static List<KwLevelData> GetLevelData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwLevelData> result = new List<KwLevelData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseLevelData(item));
            }
        }
        return result;
    }

    private static List<KwRankingData> GetRankingData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwRankingData> result = new List<KwRankingData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseRankingData(item));
            }
        }
        return result;
    }

    private static List<KwFriendshipData> GetFriendshipData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwFriendshipData> result = new List<KwFriendshipData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseFriendshipData(item));
            }
        }
        return result;
    }

    private static List<KwFavoriteshipData> GetFavoriteShipData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwFavoriteshipData> result = new List<KwFavoriteshipData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseFavoriteshipData(item));
            }
        }
        return result;
    }

    private static List<KwMapData> GetMapData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwMapData> result = new List<KwMapData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseMapData(item));
            }
        }
        return result;
    }

    /// <summary>
    /// Keys each weight by its level field. A repeated level throws ArgumentException from Add.
    /// </summary>
    private static Dictionary<int, KwQuestWeight> GetLotWeightData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<int, KwQuestWeight> result = new Dictionary<int, KwQuestWeight>();
        foreach (Dictionary<string, object> item in lstJsonObj)
        {
            KwQuestWeight weight = JsonFx.JsonReader.CoerceType<KwQuestWeight>(item);
            result.Add(weight.level, weight);
        }
        return result;
    }

    private static Dictionary<int, KwPackageData> GetPackageData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<int, KwPackageData> result = new Dictionary<int, KwPackageData>();
        foreach (Dictionary<string, object> item in lstJsonObj)
        {
            // The params value is serialized back to text with MiniJSON so JsonFx can deserialize
            // it into a typed KwPackageContent array. Packages are keyed by id, so a repeated id
            // throws.
            KwPackageData package = new KwPackageData();
            package.id = Convert.ToInt32(item["id"]);
            package.name = item["name"].ToString();
            package.param = JsonFx.JsonReader.Deserialize<KwPackageContent[]>(MiniJSON.Json.Serialize(item["params"], false));
            result.Add(package.id, package);
        }
        return result;
    }

    /// <summary>
    /// Adds into KwMasterData.LstAvatarData, which must already exist. A repeated id throws
    /// ArgumentException and stops the rest of the array.
    /// </summary>
    private static void InitializeAvatarData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<string, object> item = null;
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            item = lstJsonObj[i];
            if (item != null)
            {
                KwAvatarData avatar = ParseAvatarData(item);
                KwMasterData.LstAvatarData.Add(avatar.Id, avatar);
            }
        }
    }

    private static void InitializeInteriorData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<string, object> item = null;
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            item = lstJsonObj[i];
            if (item != null)
            {
                KwInteriorData interior = ParseInteriorData(item);
                KwMasterData.LstInteriorData.Add(interior.Id, interior);
            }
        }
    }

    /// <summary>
    /// Shop ids must be unique within each type, because each table uses Add.
    /// </summary>
    private static void InitializeShopData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<string, object> item = null;
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            item = lstJsonObj[i];
            if (item != null)
            {
                KwShopItemData shopItem = ParseShopData(item);
                // Only the types "avatar", "interior", "energy" and "cash" are kept. An item of
                // any other type is parsed and then dropped.
                if (shopItem.Type == "avatar")
                {
                    KwMasterData.LstAvatarShopData.Add(shopItem.Id, shopItem);
                }
                else if (shopItem.Type == "interior")
                {
                    KwMasterData.LstInteriorShopData.Add(shopItem.Id, shopItem);
                }
                else if (shopItem.Type == "energy")
                {
                    KwMasterData.LstEnergyShopData.Add(shopItem.Id, shopItem);
                }
                else if (shopItem.Type == "cash")
                {
                    KwMasterData.LstCashShopData.Add(shopItem.Id, shopItem);
                }
            }
        }
    }

    private static void InitializeNPCData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<string, object> item = null;
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            item = lstJsonObj[i];
            if (item != null)
            {
                KwNPCData npc = ParseNPCData(item);
                KwMasterData.LstNPCData.Add(npc.Id, npc);
            }
        }
    }

    /// <summary>
    /// Builds the flat help list with parent ids, which ProcessHelpData needs before it can group
    /// the entries.
    /// </summary>
    private static List<KwHelperOriginData> GetHelpDataFromMasterData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwHelperOriginData> result = new List<KwHelperOriginData>();
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                result.Add(ParseHelpData(item));
            }
        }
        return result;
    }

    /// <summary>
    /// Fills the feature table by id. A repeated id throws.
    /// </summary>
    private static void InitializeFeatureDataFromMasterData(Dictionary<string, object>[] lstJsonObj)
    {
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            Dictionary<string, object> item = lstJsonObj[i];
            if (item != null)
            {
                KwFeatureData feature = ParseFeatureData(item);
                KwMasterData.LstFeatureData.Add(feature.Id, feature);
            }
        }
    }

    /// <summary>
    /// These public helpers take a decoded response object and build a list for one key without
    /// touching KwMasterData. A non-dictionary argument throws InvalidCastException.
    /// </summary>
    public static List<KwLevelData> GetLevelFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["level"];
        return GetLevelData(items);
    }

    public static List<KwRankingData> GetRankFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["rank"];
        return GetRankingData(items);
    }

    public static List<KwFriendshipData> GetFriendshipFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["friendship"];
        return GetFriendshipData(items);
    }

    public static List<KwMapData> GetSpotFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["map"];
        return GetMapData(items);
    }

    /// <summary>
    /// Adds to the existing avatar table rather than replacing it, so the table must already be
    /// created, and ids already present throw.
    /// </summary>
    public static void InitializeAvatarFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["avatar"];
        InitializeAvatarData(items);
    }

    public static void InitializeInteriorFromMasterData(object jsonContent)
    {
        Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;
        Dictionary<string, object>[] items = (Dictionary<string, object>[])content["interior"];
        InitializeInteriorData(items);
    }

    /// <summary>
    /// Unlike the other builders, this one keys nothing, so repeated ids are kept as separate
    /// entries.
    /// </summary>
    public static List<KwAvatarRandom> GetAvatarRandomFromMasterData(Dictionary<string, object>[] lstJsonObj)
    {
        List<KwAvatarRandom> result = new List<KwAvatarRandom>();
        foreach (Dictionary<string, object> item in lstJsonObj)
        {
            result.Add(ParseAvatarRandom(item));
        }
        return result;
    }

    /// <summary>
    /// A missing "diamond" key leaves GiveDiamond at the default value from KwLevelData. The other
    /// three keys are required.
    /// </summary>
    public static KwLevelData ParseLevelData(Dictionary<string, object> dict)
    {
        KwLevelData level = new KwLevelData();
        level.LevelId = Convert.ToInt32(dict["level"]);
        level.Xp = Convert.ToInt32(dict["xp"]);
        level.Vitality = Convert.ToInt32(dict["energy"]);
        if (dict.ContainsKey("diamond"))
        {
            level.GiveDiamond = Convert.ToInt32(dict["diamond"]);
        }
        return level;
    }

    public static KwRankingData ParseRankingData(Dictionary<string, object> dict)
    {
        return new KwRankingData
        {
            RankId = Convert.ToInt32(dict["rank"]),
            MaxFan = Convert.ToInt32(dict["fans"]),
            RewardType = Convert.ToString(dict["reward_type"]),
            RewardId = Convert.ToInt32(dict["reward_id"]),
            RewardAmount = Convert.ToInt32(dict["reward_amount"])
        };
    }

    /// <summary>
    /// IsTop is true only for a value whose text is exactly "1". For example, "0", "true" or an
    /// empty value all give false.
    /// </summary>
    public static KwFriendshipData ParseFriendshipData(Dictionary<string, object> dict)
    {
        return new KwFriendshipData
        {
            FriendshipLevel = Convert.ToInt32(dict["friendship_lv"]),
            MaxPoint = Convert.ToInt32(dict["max_point"]),
            IsTop = Convert.ToString(dict["is_top"]) == "1",
            FriendType = Convert.ToString(dict["label"])
        };
    }

    public static KwFavoriteshipData ParseFavoriteshipData(Dictionary<string, object> dict)
    {
        return new KwFavoriteshipData
        {
            Rank = Convert.ToInt32(dict["rank"]),
            FavoriteshipLevel = Convert.ToInt32(dict["level"]),
            MaxPoint = Convert.ToInt32(dict["max_point"]),
            FavoriteType = Convert.ToString(dict["label"]),
            BonusCash = Convert.ToInt32(dict["cash"]),
            BonusFans = Convert.ToInt32(dict["fan"]),
            BonusEnergy = Convert.ToInt32(dict["energy"]),
            BonusDiamond = Convert.ToInt32(dict["diamond"])
        };
    }

    /// <summary>
    /// scene_name defaults to an empty string when absent, and ListConnection is always a list,
    /// empty when there are no connections.
    /// </summary>
    public static KwMapData ParseMapData(Dictionary<string, object> dict)
    {
        KwMapData map = new KwMapData();
        map.id = Convert.ToInt32(dict["id"]);
        map.name = Convert.ToString(dict["name"]);
        map.level = Convert.ToInt32(dict["level"]);
        map.way2go = Convert.ToString(dict["way2go"]);
        map.scene_name = string.Empty;
        if (dict.ContainsKey("scene_name"))
        {
            map.scene_name = Convert.ToString(dict["scene_name"]);
        }
        map.ListConnection = new List<KwMapConnection>();
        // Each connection key is a target map id, and its value is a coin amount. For example,
        // {"3": 40} gives one connection with MapId 3 and Coin 40. A non-numeric key throws
        // FormatException.
        if (dict.ContainsKey("connection"))
        {
            Dictionary<string, object> connections = (Dictionary<string, object>)dict["connection"];
            if (connections != null)
            {
                foreach (string mapKey in connections.Keys)
                {
                    KwMapConnection connection = new KwMapConnection();
                    connection.MapId = Convert.ToInt32(mapKey);
                    connection.Coin = Convert.ToInt32(connections[mapKey]);
                    map.ListConnection.Add(connection);
                }
            }
        }
        return map;
    }

    public static KwAvatarData ParseAvatarData(Dictionary<string, object> dict)
    {
        return new KwAvatarData
        {
            Motion = Convert.ToString(dict["motion"]),
            Id = Convert.ToInt32(dict["id"]),
            Name = Convert.ToString(dict["name"]),
            Category = Convert.ToString(dict["category"]),
            Type = Convert.ToString(dict["type"])
        };
    }

    public static KwInteriorData ParseInteriorData(Dictionary<string, object> dict)
    {
        return new KwInteriorData
        {
            Id = Convert.ToInt32(dict["id"]),
            Name = Convert.ToString(dict["name"]),
            Category = Convert.ToString(dict["category"]),
            Type = Convert.ToString(dict["type"])
        };
    }

    /// <summary>
    /// The nine keys read with an index are required. Only "cm" is optional.
    /// </summary>
    public static KwShopItemData ParseShopData(Dictionary<string, object> dict)
    {
        KwShopItemData item = new KwShopItemData();
        item.Type = Convert.ToString(dict["type"]);
        item.Id = Convert.ToInt32(dict["id"]);
        item.ItemId = Convert.ToInt32(dict["item_id"]);
        item.Cash = Convert.ToInt32(dict["cash"]);
        item.Diamond = Convert.ToInt32(dict["diamond"]);
        item.Amount = Convert.ToInt32(dict["amount"]);
        item.Order = Convert.ToInt32(dict["order"]);
        item.Level = Convert.ToInt32(dict["level"]);
        item.Rank = Convert.ToInt32(dict["rank"]);
        // Convert.ToBoolean accepts a bool, a number (non-zero means true) or the text
        // "True"/"False". Other text throws FormatException.
        if (dict.ContainsKey("cm"))
        {
            item.CMUnLock = Convert.ToBoolean(dict["cm"]);
        }
        return item;
    }

    /// <summary>
    /// job is optional. The avatar value is stored as a MiniJSON string rather than as a
    /// dictionary.
    /// </summary>
    private static KwNPCData ParseNPCData(Dictionary<string, object> dict)
    {
        KwNPCData npc = new KwNPCData();
        npc.Id = Convert.ToInt32(dict["id"]);
        if (dict.ContainsKey("job"))
        {
            npc.Job = Convert.ToString(dict["job"]);
        }
        npc.Name = Convert.ToString(dict["name"]);
        npc.Rank = Convert.ToInt32(dict["rank"]);
        // Any sex value other than exactly "male" marks the NPC female, including "Male" or an
        // empty value.
        npc.IsFemale = Convert.ToString(dict["sex"]) != "male";
        npc.AvatarData = MiniJSON.Json.Serialize(dict["avatar"], false);

        // Splits the motion text on commas and keeps only the parts that parse as ints. For
        // example, "1,2,x," gives [1, 2], and an empty text gives an empty array.
        char[] separators = new char[] { ',' };
        List<int> motions = new List<int>();
        string motionText = dict["motion"].ToString();
        string[] parts = motionText.Split(separators, StringSplitOptions.None);
        foreach (string part in parts)
        {
            int motionId = 0;
            if (int.TryParse(part, out motionId))
            {
                motions.Add(motionId);
            }
        }
        npc.motion = motions.ToArray();
        return npc;
    }

    private static KwHelperOriginData ParseHelpData(Dictionary<string, object> dict)
    {
        return new KwHelperOriginData
        {
            Id = Convert.ToInt32(dict["id"]),
            ParentId = Convert.ToInt32(dict["parent"]),
            Title = Convert.ToString(dict["title"]),
            Note = Convert.ToString(dict["note"])
        };
    }

    /// <summary>
    /// ToUInt32 throws OverflowException for negative from, to or session values. params must
    /// decode to a dictionary, or the cast throws.
    /// </summary>
    private static KwFeatureData ParseFeatureData(Dictionary<string, object> dict)
    {
        return new KwFeatureData
        {
            Id = Convert.ToInt32(dict["id"]),
            Title = Convert.ToString(dict["title"]),
            Key = Convert.ToString(dict["key"]),
            Type = Convert.ToString(dict["type"]),
            From = Convert.ToUInt32(dict["from"]),
            To = Convert.ToUInt32(dict["to"]),
            Session_From = Convert.ToUInt32(dict["session_from"]),
            Session_To = Convert.ToUInt32(dict["session_to"]),
            Params = (Dictionary<string, object>)dict["params"]
        };
    }

    private static KwAvatarRandom ParseAvatarRandom(Dictionary<string, object> dict)
    {
        return new KwAvatarRandom
        {
            Id = Convert.ToInt32(dict["id"]),
            AvatarJson = Convert.ToString(dict["avatar"])
        };
    }

    /// <summary>
    /// Fills the photo booth table by id. A repeated id throws ArgumentException.
    /// </summary>
    private static void InitializePhotoBoothData(Dictionary<string, object>[] lstJsonObj)
    {
        Dictionary<string, object> item = null;
        for (int i = 0; i < lstJsonObj.Length; i++)
        {
            item = lstJsonObj[i];
            if (item != null)
            {
                KwPhotoBoothData photoBooth = ParsePhotoBoothData(item);
                KwMasterData.LstPhotoBoothData.Add(photoBooth.Id, photoBooth);
            }
        }
    }

    public static KwPhotoBoothData ParsePhotoBoothData(Dictionary<string, object> dict)
    {
        return new KwPhotoBoothData
        {
            Id = Convert.ToInt32(dict["id"]),
            Type = Convert.ToString(dict["type"]),
            Name = Convert.ToString(dict["name"]),
            Level = Convert.ToInt32(dict["level"]),
            Currency = Convert.ToString(dict["currency"]),
            Price = Convert.ToInt32(dict["price"])
        };
    }

    /// <summary>
    /// Turns the flat FAQ list into two levels. Top entries have ParentId 0, and sub entries have a
    /// ParentId that equals a top entry's id. It also changes the list it is given by removing the
    /// top entries.
    /// </summary>
    private static void ProcessHelpData(List<KwHelperOriginData> lstHelpOriginData)
    {
        KwMasterData.LstHelpData = new List<KwHelpData>();
        for (int i = 0; i < lstHelpOriginData.Count; i++)
        {
            KwHelperOriginData origin = lstHelpOriginData[i];
            // First pass: each top entry becomes a KwHelpData. A repeated top id is kept only
            // once, and the first occurrence wins.
            if (origin.ParentId == 0)
            {
                if (!IsHaveHelpId(origin.Id))
                {
                    KwHelpData help = new KwHelpData();
                    help.Id = origin.Id;
                    help.Title = origin.Title;
                    help.LstSubHelpData = new List<KwHelpSubData>();
                    KwMasterData.LstHelpData.Add(help);
                }
                // Removing shifts the next entry into index i, so i is decremented to look at that
                // index again. Without this, an entry right after a removed one would be skipped.
                lstHelpOriginData.RemoveAt(i);
                i--;
            }
        }

        // Second pass: attaches each remaining entry under the top entry whose id matches its
        // ParentId, skipping repeated sub ids. Entries whose parent is missing or is itself a sub
        // entry are dropped. For example, with ids 1(parent 0), 5(parent 1) and 9(parent 5), only
        // 5 ends up under 1.
        for (int i = 0; i < KwMasterData.LstHelpData.Count; i++)
        {
            KwHelpData help = KwMasterData.LstHelpData[i];
            for (int j = 0; j < lstHelpOriginData.Count; j++)
            {
                KwHelperOriginData origin = lstHelpOriginData[j];
                if (origin.ParentId > 0 && origin.ParentId == help.Id && !IsHaveSubHelpId(origin.Id, help.LstSubHelpData))
                {
                    KwHelpSubData sub = new KwHelpSubData();
                    sub.Id = origin.Id;
                    sub.Title = origin.Title;
                    sub.Content = origin.Note;
                    help.LstSubHelpData.Add(sub);
                }
            }
        }

        // Two fixed entries are appended after the master entries, with negative ids -2 and -1 so
        // they cannot clash with master ids, which are above zero for sub entries.
        KwHelpData extra = new KwHelpData();
        extra.Id = -2;
        extra.Title = "サービス利用規約";
        extra.LstSubHelpData = new List<KwHelpSubData>();
        KwMasterData.LstHelpData.Add(extra);

        extra = new KwHelpData();
        extra.Id = -1;
        extra.Title = "お問い合わせ";
        extra.LstSubHelpData = new List<KwHelpSubData>();
        // The -1 entry gets three fixed sub entries with ids 0, 1 and 2, chosen by the loop index.
        for (int i = 0; i < 3; i++)
        {
            KwHelpSubData sub = new KwHelpSubData();
            sub.Id = i;
            if (i == 0)
            {
                sub.Title = "ご意見・ご希望";
            }
            else if (i == 1)
            {
                sub.Title = "ゲームに関する不具合";
            }
            else
            {
                sub.Title = "ダイヤ購入に関する不具合";
            }
            extra.LstSubHelpData.Add(sub);
        }
        KwMasterData.LstHelpData.Add(extra);
    }

    /// <summary>
    /// Linear search over the top entries built so far, which the first pass in ProcessHelpData
    /// uses to skip repeated ids.
    /// </summary>
    private static bool IsHaveHelpId(int helpId)
    {
        bool found = false;
        for (int i = 0; i < KwMasterData.LstHelpData.Count; i++)
        {
            if (KwMasterData.LstHelpData[i].Id == helpId)
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Linear search of one parent's sub entries for the given id, which the second pass in
    /// ProcessHelpData uses to avoid adding the same sub entry twice.
    /// </summary>
    private static bool IsHaveSubHelpId(int helpId, List<KwHelpSubData> lstSubData)
    {
        bool found = false;
        for (int i = 0; i < lstSubData.Count; i++)
        {
            if (lstSubData[i].Id == helpId)
            {
                found = true;
                break;
            }
        }
        return found;
    }
}
