/*
 * Serializable data classes, edited in the Unity inspector through their Tooltip fields, that
 * describe quest goals and the outcomes run when a goal completes, a quest is collected or fails,
 * or a chat option is chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Objects;
using pellaNo.Serialization;

namespace pellaNo.Manager
{
    /// <summary>
    /// QuestDataManager.HandleOutcome passes each reward to the reward callbacks and reports it as
    /// a dictionary built from rewardId, rewardAmount and promotionID.
    /// </summary>
    [Serializable]
    public class QuestRewardData
    {
        [Tooltip("The identifier for the type of reward, such as 'cash' or 'gems'.")]
        public string rewardId = string.Empty;
        [Tooltip("The value of the reward.")]
        public int rewardAmount;
        /// <summary>
        /// Reported under the key id in the outcome's reward list.
        /// </summary>
        public int promotionID = 0;
    }

    /// <summary>
    /// Passed unchanged to the variable-adjust callbacks; the managers here only pass it on.
    /// </summary>
    [Serializable]
    public class QuestVarChangeData
    {
        [Tooltip("The name of the variable to be changed.")]
        public string variableName = string.Empty;
        [Tooltip("The amount that the variable should be set/changed by.")]
        public int variableValue;
        [Tooltip("Whether the variable should be Set (have its value become the amount you specify) or chaged (have the amount you specify added to the variable's value).")]
        public VarChangeType changeType;
    }

    [Serializable]
    public class QuestEventData
    {
        [Tooltip("The name of the type of event that should be triggered.")]
        public string eventType = string.Empty;
        [Tooltip("The list of parameters that provide the data for the event.")]
        public List<string> eventParams;
    }

    [Serializable]
    public class FeedUpdate
    {
        /// <summary>
        /// A nonzero value makes QuestDataManager.HandleOutcome show a feed notification from this
        /// id.
        /// </summary>
        public int npcID;
        public string location;
        public string message;
        public bool isFanBonus = false;
        public int base_value = 0;
        public int bonus_value = 0;
        public int complete_value = 0;
        /// <summary>
        /// Added to the player's TotalFan when the notification path runs.
        /// </summary>
        public int total_FanUp = 0;
    }

    [Serializable]
    public class QuestOutcome
    {
        [Tooltip("The list of rewards to be given upon this outcome being triggered.")]
        public List<QuestRewardData> outcomeRewards;
        [Tooltip("The list of variable changes to make upon this outcome being triggered.")]
        public List<QuestVarChangeData> outcomeVarChanges;
        [Tooltip("The list of events to trigger upon this outcome being triggered.")]
        public List<QuestEventData> outcomeEvents;
        /// <summary>
        /// HandleOutcome reads feedUpdate.npcID to choose its path.
        /// </summary>
        public FeedUpdate feedUpdate = null;
    }

    [Serializable]
    public class QuestGoalData
    {
        /// <summary>
        /// Compared by hash in goal matching; GetQuestIDByProject looks for the value project.
        /// </summary>
        [Tooltip("The name of the type for the goal, i.e. something like location or equip_item.")]
        public string goalTypeName = string.Empty;

        [Tooltip("The main identifier for goal's condition; the specific thing of a type the goal is looking for for completion. i.e. if the goal type is location, this would be the specific location that needs to be entered.")]
        public string goalHashValue1 = string.Empty;

        /// <summary>
        /// Left empty, it lets goal matching accept any second value.
        /// </summary>
        [Tooltip("Most goals will only need a single identifier, but a few may need a second.")]
        public string goalHashValue2 = string.Empty;

        /// <summary>
        /// When 0, goal matching ignores the range value entirely, including goalValueRangeMax.
        /// </summary>
        [Tooltip("Some goals require a value to be within a range in order to be complete (i.e. player's level be within 5 and 10), if the goal requires a range, this would be the minimum value of the range. If 0, the goal does not care about a minimum value.")]
        public int goalValueRangeMin;

        [Tooltip("As above, if the goal has a value range, this is the max value in order to complete the goal. If 0, does not care about a max value.")]
        public int goalValueRangeMax;

        [Tooltip("The description text for the quest goal.")]
        public string goalName = string.Empty;
        public string localizedName = string.Empty;

        /// <summary>
        /// Each matching GoalProgressCheck adds one, and the goal completes when the count reaches
        /// this value, so the default 1 completes on the first match.
        /// </summary>
        [Tooltip("The number of times the goal's conditions must be fulfilled in order to complete the goal.")]
        public int goalCompletionRequirement = 1;

        /// <summary>
        /// Run through HandleOutcome as soon as the goal completes.
        /// </summary>
        [Tooltip("The outcome data for what happens when the goal is completed.")]
        public QuestOutcome goalCompletionOutcome;
    }


}
