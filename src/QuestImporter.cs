/*
 * Builds quest, chat-tree and hint data from JSON and hands it to the QuestDataManager,
 * ChatDataManager and HintDataManager singletons. The component creates these singletons on awake
 * and destroys them with itself. On awake it imports every text asset in JSONFolder, while
 * ImportDataByMaster parses one already-parsed payload on a worker thread. Parsing descends
 * through the data: quests into goals and outcomes, and chat trees into nodes, options and nested
 * next_chat nodes. Outcomes register show_hint events with the hint manager as they are parsed,
 * and SetChatNodeInfo then spreads the first node's shared settings over the whole tree.
 */
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;
using pellaNo.Objects;
using SimpleJSON;
using System.Threading;
using System;

//--------------------------------------------------------
// QuestImporter
// Takes JSON files and converts them to C# Quest Data and store them to QuestDataManager
//--------------------------------------------------------
public class QuestImporter : gtStaticComponent<QuestImporter>
{
   /// <summary>
   /// Resource-relative folder scanned on awake; a null or empty value skips file import entirely.
   /// </summary>
   public string JSONFolder = "GameContent/Quests/";

    /// <summary>
    /// Tears down the three data singletons before the base teardown, so quest, hint and chat data
    /// live only as long as this component.
    /// </summary>
    public override void DestroyComponent()
    {
        gtSingleton<QuestDataManager>.Destroy();
        gtSingleton<HintDataManager>.Destroy();
        gtSingleton<ChatDataManager>.Destroy();
        base.DestroyComponent();
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // The managers are created before ImportQuestData runs because every parse step writes
        // straight into their Instance, and ParseOutcome already uses HintDataManager.
        gtSingleton<QuestDataManager>.Create();
        gtSingleton<HintDataManager>.Create();
        gtSingleton<ChatDataManager>.Create();
        ImportQuestData();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Skips the expiry check on any frame where the quest manager singleton does not exist.
        if (gtSingleton<QuestDataManager>.Exists())
        {
            gtSingleton<QuestDataManager>.Instance.CheckQuestExpiries();
        }
    }

    void ImportQuestData()
    {
        // Load files from resource folder
        if (string.IsNullOrEmpty(JSONFolder))
        {
            return;
        }

        TextAsset[] datas;
        gtFileManager.LoadAllTextFilesFromResource(JSONFolder, out datas);

        // Only a null array counts as a failed load; an empty array simply runs the loop zero
        // times.
        if (datas == null)
        {
            gtLogger.LogError("game",
                "QuestImporter failed to load JSON files from the given directory: \"{0}\"", JSONFolder);
            return;
        }

        for (int i = 0; i < datas.Length; i++)
        {
            TextAsset file = datas[i];            
            // Each file is read as a JSON object holding a "quests" array and, optionally, one
            // "chat" tree.
            JSONClass data = JSON.Parse(file.text).AsObject;

            // Parse quest list
            foreach (JSONNode root in data["quests"].AsArray)
            {
                QuestData quest = ParseQuestData(root.AsObject);
                gtSingleton<QuestDataManager>.Instance.AddQuestDataToList(quest);
            }
            

            // Parse chat list
            if (data.ContainsKey("chat"))
            {
                // The chat tree is named after the resource file, so each file contributes at most
                // one tree.
                ChatTreeData chatData = ParseChatData(file.name, data["chat"].AsObject);
                SetChatNodeInfo(chatData);
                gtSingleton<ChatDataManager>.Instance.AddChatTreeToList(chatData);
            }
            
        }
    }


    /// <summary>
    /// Parses the "chat" array first, then the "quest" array (singular key, unlike file import),
    /// all on a new thread. onComplete runs on that worker thread once both loops finish, and the
    /// managers must already exist.
    /// </summary>
    public void ImportDataByMaster(JSONClass data, Action onComplete)
    {
        Thread chatParseThread = new Thread(() => { 
            foreach (JSONNode root in data["chat"].AsArray)
            {
                // The tree name comes from the entry's "id" node rather than a file name.
                ChatTreeData chatData = ParseChatData(root["id"].ToString(), root.AsObject);
                SetChatNodeInfo(chatData);
                gtSingleton<ChatDataManager>.Instance.AddChatTreeToList(chatData);
            }

            foreach (JSONNode root in data["quest"].AsArray)
            {
                // Entries that are not JSON objects are skipped.
                if (root.AsObject != null)
                {
                    QuestData quest = ParseQuestData(root.AsObject);
                    gtSingleton<QuestDataManager>.Instance.AddQuestDataToList(quest);
                }
            }
            onComplete();
        });

        chatParseThread.Start();
    }

    /// <summary>
    /// Overwrites each node's shared settings (location, speaker, anchor, style, requirements and
    /// the rest) with those of the first top-level node. Nested next_chat nodes come out of
    /// ParseChatOption without these values, so this is what fills them in; initializeAvatars is
    /// not copied.
    /// </summary>
    void SetChatNodeInfo(ChatTreeData chatData)
    {
        // The copy serves as a growing queue: option targets are appended while iterating, and the
        // loop re-reads Count, so nested nodes are visited breadth-first. Each next_chat is parsed
        // into a fresh node, so the structure is a tree and the walk ends.
        List<ChatNodeData> nodeQueue = new List<ChatNodeData>(chatData.nodes);
        if (nodeQueue.Count == 0)
        {
            return;
        }
        ChatNodeData primaryNode = nodeQueue[0];
        for (int i = 0; i < nodeQueue.Count; ++i)
        {
            ChatNodeData node = nodeQueue[i];
            node.locationName = primaryNode.locationName;
            node.entityName = primaryNode.entityName;
            node.speakerName = primaryNode.speakerName;
            node.anchorName = primaryNode.anchorName;
            node.style = primaryNode.style;
            node.isCall = primaryNode.isCall;
            node.autoOpen = primaryNode.autoOpen;
            node.startSoundId = primaryNode.startSoundId;
            node.requirements = primaryNode.requirements;
            node.lot_category = primaryNode.lot_category;
            node.lot_weight = primaryNode.lot_weight;

            foreach (ChatOptionData option in node.options)
            {
                // Stores the queue position of the option's owner node. Example: top nodes A and
                // B, with an option of A leading to C, give the queue [A, B, C], so A's options
                // get 0 and C's get 2.
                option.targetNodeIndex = i;
                if (option.targetNode != null)
                {
                    nodeQueue.Add(option.targetNode);
                }
            }
        }
    }

    QuestData ParseQuestData(JSONClass data)
    {
        QuestData quest = new QuestData();
        // The raw "name" serves as a localization key: its tag-stripped form becomes the internal
        // name and its lookup the display name.
        string localizeId = data["name"].Value;
        quest.id = data["id"].Value;
        quest.questName = gtLocalizationManager.RemoveTagFromString(localizeId);
        quest.localizedName = gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(localizeId);
        quest.failTime = data["fail_time"].AsInt;
        quest.absoluteTime = data["absolute_time"].AsBool;
        quest.hideTimer = data["hide_timer"].AsBool;

        // Parsing these outcomes can also register hints with HintDataManager.
        quest.successOutcome = ParseOutcome(data["success"].AsObject);
        quest.failOutcome = ParseOutcome(data["fail"].AsObject);

        quest.questGoals = new List<QuestGoalData>();
        foreach (JSONNode root in data["goals"].AsArray)
        {
            quest.questGoals.Add(ParseQuestGoals(root.AsObject));
        }
        return quest;
    }

    QuestGoalData ParseQuestGoals(JSONClass data)
    {
        QuestGoalData goal = new QuestGoalData();
        string localizeId = data["name"].Value;
        goal.goalName = gtLocalizationManager.RemoveTagFromString(localizeId);
        goal.localizedName = gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(localizeId);
        goal.goalTypeName = data["type"].Value;
        goal.goalCompletionRequirement = data["completion_req"].AsInt;
        // Goal values are kept as raw strings; only the range bounds are read as integers.
        goal.goalHashValue1 = data["value1"].Value;
        goal.goalHashValue2 = data["value2"].Value;
        goal.goalValueRangeMin = data["value_range_min"].AsInt;
        goal.goalValueRangeMax = data["value_range_max"].AsInt;
        goal.goalCompletionOutcome = ParseOutcome(data["completion"].AsObject);
        return goal;
    }

    /// <summary>
    /// Reads tree-wide settings that sit beside a "chat_tree" array of top-level nodes and stamps
    /// them onto each of those nodes.
    /// </summary>
    ChatTreeData ParseChatData(string treeName, JSONClass data)
    {
        ChatTreeData chatData = new ChatTreeData();
        chatData.name = treeName;
        chatData.noncommittal = data["noncommittal"].AsBool;

        string locationName = data["location"].Value;
        string entityName = data["entity"].Value;
        string speakerName = data["speaker_name"].Value;
        string anchorName = data["anchor"].Value;
        string style = data["style"].Value;
        bool call = data["call"].AsBool;
        bool autoOpen = data["auto_open"].AsBool;
        string startSound = data["start_sound"].Value;
        // lot_weight and lot_category are optional, defaulting to 0 and an empty string.
        int lot_weight = 0;
        if (data.ContainsKey("lot_weight"))
        {
            lot_weight = data["lot_weight"].AsInt;
        }
        string lot_category = string.Empty;
        if (data.ContainsKey("lot_category"))
        {
            lot_category = data["lot_category"].Value;
        }

        List<AvatarInitializeItem> initAvatars = new List<AvatarInitializeItem>();
        // "init_avatar" may be an array of avatar entries or a single object that becomes a
        // one-item list.
        if (data["init_avatar"].AsArray != null)
        {
            foreach (JSONNode root in data["init_avatar"].AsArray)
            {
                initAvatars.Add(ParseInitAvatars(root.AsObject));
            }
        }
        else   // JSON error Version
        {
            initAvatars.Add(ParseInitAvatars(data["init_avatar"].AsObject));
        }


        List<ChatRequirementItem> requirements = new List<ChatRequirementItem>();
        // Each key of "var_reqs" names a requirement. Its array of min/max objects is flattened
        // into consecutive pairs, and a missing bound becomes int.MinValue or int.MaxValue.
        // Example: "hp": [{"min": 5}, {"max": 9}] gives [5, int.MaxValue, int.MinValue, 9].
        if (data.ContainsKey("var_reqs") && data["var_reqs"].AsObject != null)
        {
            foreach (KeyValuePair<string, JSONNode> root in data["var_reqs"].AsObject)
            {
                ChatRequirementItem item = new ChatRequirementItem();
                item.requirementName = root.Key;
                item.ranges = new List<int>();
                try
                {
                    // Each element is cast to JSONClass. A non-object element throws, the
                    // exception and tree name are logged, and the item is still added with the
                    // pairs read so far.
                    foreach (JSONClass node in root.Value.AsArray)
                    {
         
                        item.ranges.Add(node.ContainsKey("min") ? node["min"].AsInt :int.MinValue);
                        item.ranges.Add(node.ContainsKey("max") ? node["max"].AsInt : int.MaxValue);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.Log(treeName);

                }
                requirements.Add(item);
            }
        }
        else
        {
            // A missing or non-object "var_reqs" is logged with the whole chat object, and the
            // nodes get an empty requirement list.
            Debug.LogError("Invalid chat data detected \n" + data.ToString());
        }

        chatData.nodes = new List<ChatNodeData>();
        foreach (JSONNode root in data["chat_tree"].AsArray)
        {
            ChatNodeData node = ParseChatNode(treeName, root.AsObject);
            node.locationName = locationName;
            node.entityName = entityName;
            node.speakerName = speakerName;
            // One leading underscore is stripped, so "_door" becomes "door" and "__door" becomes
            // "_door".
            node.anchorName = anchorName.StartsWith("_") ? anchorName.Remove(0,1) : anchorName;
            node.style = style;
            node.isCall = call;
            node.autoOpen = autoOpen;
            node.startSoundId = startSound;
            node.lot_weight = lot_weight;
            node.lot_category = lot_category;
            // The requirement and avatar lists are single instances shared by every top-level
            // node, not copies.
            node.requirements = requirements;
            node.initializeAvatars = initAvatars;
            chatData.nodes.Add(node);
        }
        return chatData;
    }


    ChatNodeData ParseChatNode(string treeName, JSONClass data)
    {
        ChatNodeData node = new ChatNodeData();
        node.chatTreeName = treeName;
        node.text = new List<string>();
        node.options = new List<ChatOptionData>();

        // A null object still yields an empty node carrying the tree name, so a next_chat that is
        // not an object produces a usable target.
        if (data == null)
        {
            return node;
        }

        node.referenceId = data["goto_reference"].AsInt;

        foreach (JSONNode root in data["pages"].AsArray)
        {
            // Each page is a localization key resolved to display text at parse time.
            node.text.Add(gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(root.Value));
        }

        foreach (JSONNode root in data["options"].AsArray)
        {
            // ParseChatOption reads options.Count before this Add, so each option's index equals
            // its position, e.g. the third option gets 2.
            node.options.Add(ParseChatOption(node, root.AsObject));
        }
        return node;
    }

    ChatOptionData ParseChatOption(ChatNodeData ownerNode, JSONClass data)
    {
        ChatOptionData option = new ChatOptionData();
        option.text = gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(data["text"].Value);
        // The outcome keys (rewards, var_changes, events, feed_update, fan_update) are read from
        // the option object itself.
        option.onSelectOutcome = ParseOutcome(data);
        option.costs = new List<ChatCostItem>();
        option.ownerNode = ownerNode;
        option.optionIndex = ownerNode.options.Count;
        foreach (JSONNode root in data["costs"].AsArray)
        {
                option.costs.Add(ParseCost(root.AsObject));
        }

        if (data.ContainsKey("next_chat"))
        {
            // Follow-up nodes are parsed recursively with the same tree name, and SetChatNodeInfo
            // fills their shared settings later.
            option.targetNode = ParseChatNode(ownerNode.chatTreeName, data["next_chat"].AsObject);
        }
        return option;
    }

    ChatCostItem ParseCost(JSONClass data)
    {
        return new ChatCostItem()
        {
            costName = data["name"].Value,
            costValue = data["amount"].AsInt
        };
    }

    QuestOutcome ParseOutcome(JSONClass data)
    {
        // Lists start empty and the feed update starts with npcID 0, so absent keys leave an empty
        // outcome.
        QuestOutcome outcome = new QuestOutcome();
        outcome.outcomeRewards = new List<QuestRewardData>();
        outcome.outcomeVarChanges = new List<QuestVarChangeData>();
        outcome.outcomeEvents = new List<QuestEventData>();
        outcome.feedUpdate = new FeedUpdate();
        outcome.feedUpdate.npcID = 0;

        foreach (JSONNode root in data["rewards"].AsArray)
        {
            outcome.outcomeRewards.Add(ParseReward(root.AsObject));
        }

        foreach (JSONNode root in data["var_changes"].AsArray)
        {
            outcome.outcomeVarChanges.Add(ParseVarChange(root.AsObject));
        }

        foreach (JSONNode root in data["events"].AsArray)
        {
            QuestEventData ev = ParseEvent(root.AsObject);
            // show_hint events are also registered with HintDataManager at parse time. Parameter 0
            // is the hint, and parameter 1 is an optional image name that defaults to empty, so at
            // least one parameter is required.
            if (ev.eventType == "show_hint")
            {
                string imageName = string.Empty;
                if (ev.eventParams.Count >= 2)
                {
                    imageName = ev.eventParams[1];
                }
                gtSingleton<HintDataManager>.Instance.AddHint(ev.eventParams[0], imageName);
            }
            outcome.outcomeEvents.Add(ev);
        }

        if (data.ContainsKey("feed_update"))
        {
            JSONClass feedUpdate = data["feed_update"].AsObject;
            // npc_id must be an integer string, since int.Parse throws FormatException otherwise.
            outcome.feedUpdate.npcID = int.Parse(feedUpdate["npc_id"].Value);
            outcome.feedUpdate.location = feedUpdate["location"].Value;
            outcome.feedUpdate.message = feedUpdate["message"].Value;
        }

        if (data.ContainsKey("fan_update"))
        {
            JSONClass fanUpdate = data["fan_update"].AsObject;
            outcome.feedUpdate.isFanBonus = true;
            // All three fan values must be integer strings for int.Parse.
            outcome.feedUpdate.base_value = int.Parse((string)fanUpdate["base_value"]);
            outcome.feedUpdate.bonus_value = int.Parse((string)fanUpdate["bonus_value"]);
            outcome.feedUpdate.complete_value = int.Parse((string)fanUpdate["complete_value"]);
        }
        else
        {
            // Explicit zeros make an outcome without fan_update carry no fan bonus.
            outcome.feedUpdate.isFanBonus = false;
            outcome.feedUpdate.base_value = 0;
            outcome.feedUpdate.bonus_value = 0;
            outcome.feedUpdate.complete_value = 0;
        }
        
        return outcome;
    }

    QuestRewardData ParseReward(JSONClass data)
    {
        return new QuestRewardData()
        {
            rewardId = data["name"].Value,
            rewardAmount = data["amount"].AsInt,
            promotionID = data["id"].AsInt
        };
    }

    AvatarInitializeItem ParseInitAvatars(JSONClass data)
    {
        AvatarInitializeItem item = new AvatarInitializeItem();
        // A missing or non-numeric id leaves item.id at 0, because TryParse writes 0 on failure.
        int.TryParse(data["id"].Value, out item.id);
        item.anchor = data["anchor"].Value;
        // flip is set only when the key is present and otherwise keeps its default.
        if (data.ContainsKey("flip"))
        {
            item.flip = data["flip"].AsBool;
        }


        return item;
    }

    QuestVarChangeData ParseVarChange(JSONClass data)
    {
        QuestVarChangeData varChangeData = new QuestVarChangeData();
        varChangeData.variableName = data["name"].Value;
        // "set" wins over "change" when both exist; with neither, changeType and variableValue
        // keep their defaults.
        if (data.ContainsKey("set"))
        {
            varChangeData.changeType = VarChangeType.Set;
            varChangeData.variableValue = data["set"].AsInt;
        }
        else if (data.ContainsKey("change"))
        {
            varChangeData.changeType = VarChangeType.Change;
            varChangeData.variableValue = data["change"].AsInt;
        }
        return varChangeData;
    }

    QuestEventData ParseEvent(JSONClass data)
    {
        QuestEventData eventData = new QuestEventData();
        eventData.eventType = data["name"].Value;
        eventData.eventParams = new List<string>();
        // Parameters are stored in order as their string values.
        foreach (JSONNode param in data["params"].AsArray)
        {
            eventData.eventParams.Add(param.Value);
        }
        return eventData;
    }
}
