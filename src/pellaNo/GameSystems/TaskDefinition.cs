/*
 * Plain data holders that describe a task, all aggregated by TaskDefinition: currency amounts,
 * min/max rewards, named events, variable changes and variable requirements. Each type wraps
 * private fields in get/set properties with no validation. The hash properties call gtHelpers.Hash
 * on every read instead of caching, and TaskDefinition derives a unique id by joining scene and
 * anchor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;

namespace pellaNo.GameSystems
{
    // Currency reward class 
    public class TaskCurrency
    {
        /// <summary>
        /// TaskDefinition uses this name-and-amount pair for per-click costs, first-time costs and
        /// rewards.
        /// </summary>
        private string name;
        private int amount;
        
        public TaskCurrency() { }

        public String Name { get => name; set => name = value; }
        public int Amount { get => amount; set => amount = value; }
        
    }

    // Reward class 
    public class TaskReward
    {
        private string name;
        /// <summary>
        /// Bounds of the reward amount; nothing here checks that Min does not exceed Max.
        /// </summary>
        private int max;
        private int min;

        public TaskReward() { }

        public string Name { get => name; set => name = value; }
        public int Max { get => max; set => max = value; }
        public int Min { get => min; set => min = value; }
    }

    // Event class
    public class TaskEvent
    {
        private string name;
        /// <summary>
        /// Parameters are untyped objects, unlike the string list that QuestEventData uses.
        /// </summary>
        private List<object> eventParams;

        public TaskEvent() { }

        public string Name { get => name; set => name = value; }
        public List<object> EventParams { get => eventParams; set => eventParams = value; }
    }

    // Variable Changes 
    public class TaskVarChange
    {
        private string name;
        /// <summary>
        /// The kind of change is a free-form string rather than an enum.
        /// </summary>
        private string type;
        private int amount;

        public TaskVarChange() { }

        public string Name { get => name; set => name = value; }
        /// <summary>
        /// Recomputed from Name on every read.
        /// </summary>
        public int NameHash { get => gtHelpers.Hash(name); }
        public string Type { get => type; set => type = value; }
        public int Amount { get => amount; set => amount = value; }
    }

    // Requirement Checks
    public class TaskVarReq
    {
        private string name;
        /// <summary>
        /// Integer bounds for the named variable, stored exactly as given.
        /// </summary>
        private List<int> ranges;

        public TaskVarReq() { }

        public string Name { get => name; set => name = value; }
        public List<int> Ranges { get => ranges; set => ranges = value; }
    }

    // Main Definition
    [Serializable]
    public class TaskDefinition
    {
        // JSON fields
        private string taskId;
        private string sceneName;
        private string anchorId;
        private string categoryId;
        private string prevTaskId;
        private string text;
        private string tasktype;
        private int cooldown;
        private int totalClicks;
        private List<TaskCurrency> perClickCosts;
        private List<TaskReward> perClickRewards;
        private List<TaskCurrency> firstTimeCosts;
        private List<TaskVarReq> varReqs;
        private List<TaskVarChange> varChanges;
        private List<TaskCurrency> rewards;
        /// <summary>
        /// Events reuse the quest event type rather than TaskEvent.
        /// </summary>
        private List<QuestEventData> events;


        // Constructor
        public TaskDefinition() { }

        // Properties
        public String TaskId { get => taskId; set => taskId = value; }
        public String TaskType { get => tasktype; set => tasktype = value; }
        public String SceneName { get => sceneName; set => sceneName = value; }
        public String AnchorId 
        { 
            get => anchorId; 
            set => anchorId = value; 
        }
        /// <summary>
        /// Hashes AnchorId, not TaskId.
        /// </summary>
        public int TaskIdHash { get => gtHelpers.Hash(AnchorId); }

        /// <summary>
        /// Joins scene and anchor with an underscore, so scene "Town" and anchor "Well" give
        /// "Town_Well", which UniqueIdHash then hashes.
        /// </summary>
        public String UniqueId { get => sceneName + "_" + anchorId; }
        public int UniqueIdHash { get => gtHelpers.Hash(UniqueId); }
        public String CategoryId { get => categoryId; set => categoryId = value; }
        /// <summary>
        /// Category and previous-task hashes are recomputed from their strings on each read.
        /// </summary>
        public int CategoryIdHash { get => gtHelpers.Hash(CategoryId); }
        public String PrevTaskId { get => prevTaskId; set => prevTaskId = value; }
        public int PrevTaskIdHash { get => gtHelpers.Hash(PrevTaskId); }
        public String Text { get => text; set => text = value; }
        public int Cooldown { get => cooldown; set => cooldown = value; }
        public int TotalClicks { get => totalClicks; set => totalClicks = value; }
        public List<TaskCurrency> PerClickCosts { get => perClickCosts; set => perClickCosts = value; }
        public List<TaskReward> PerClickRewards { get => perClickRewards; set => perClickRewards = value; }
        public List<TaskCurrency> FirstTimeCosts { get => firstTimeCosts; set => firstTimeCosts = value; }
        public List<TaskVarReq> VarReqs { get => varReqs; set => varReqs = value; }
        public List<TaskVarChange> VarChanges { get => varChanges; set => varChanges = value; }
        public List<TaskCurrency> Rewards { get => rewards; set => rewards = value; }
        public List<QuestEventData> Events { get => events; set => events = value; }
    }

}
