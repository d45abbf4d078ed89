using System;
using UnityEngine;
using System.Collections.Generic;

namespace pellaNo.Manager
{
    /// <summary>
    /// A container class for all the information regarding a single quest in the game. This class does not contain
    /// anything regarding the current state of the quest (i.e. how much of each goal is complete, etc.), only the
    /// definition of the quest itself. The dynamic information for the quest can be found in the ActiveQuest class.
    /// </summary>
    [Serializable]
    public class QuestData
    {
        /// <summary>
        /// The name for the quest, both for displaying visually and the name that code will refer to for
        /// interacting with the quest.
        /// </summary>
        [Tooltip("The name for the quest, both for displaying visually and the name that code will refer to for interacting with the quest.")]
        public string questName = string.Empty;
        /// <summary>
        /// Defaults to an empty string, as questName does, so a definition that never sets it gives
        /// an empty string rather than null. It is a separate field from questName, so code that
        /// finds a quest by questName is unaffected by its value.
        /// </summary>
        public string localizedName = string.Empty;


        /// <summary>
        /// The outcome data for what happens if the quest is successfully completed and collected.
        /// </summary>
        [Tooltip("The outcome data for what happens if the quest is successfully completed and collected.")]
        public QuestOutcome successOutcome;

        /// <summary>
        /// The time (in seconds) for the quest after it starts until it fails. If 0, the quest can not fail.
        /// </summary>
        [Tooltip("The time (in seconds) for the quest after it starts until it fails. If 0, the quest can not fail.")]
        public int failTime = 0;

        /// <summary>
        /// If true, the fail time refers to a specific timestamp rather than a duration (i.e. 1 would refer to
        /// 1 second after epoch rather than 1 second after starting).
        /// </summary>
        [Tooltip("If true, the fail time refers to a specific timestamp rather than a duration (i.e. 1 would refer to 1 second after epoch rather than 1 second after starting).")]
        public bool absoluteTime = false;

        /// <summary>
        /// If false, it is intended that the time remaining for the quest (if it has one) be displayed
        /// somewhere in the UI. If true, the remaining time should not be displayed.
        /// </summary>
        [Tooltip("If false, it is intended that the time remaining for the quest (if it has one) be displayed somewhere in the UI. If true, the remaining time should not be displayed.")]
        public bool hideTimer = false;

        /// <summary>
        /// The outcome data for what happens if the quest is failed.
        /// </summary>
        [Tooltip("The outcome data for what happens if the quest is failed.")]
        public QuestOutcome failOutcome;

        /// <summary>
        /// The list of quests that must be completed in order for the quest to be successfully completed.
        /// </summary>
        [Tooltip("The list of quests that must be completed in order for the quest to be successfully completed.")]
        public List<QuestGoalData> questGoals;

        /// <summary>
        /// The id for the quest.
        /// </summary>
        public string id;

        /// <summary>
        /// Unlike questName and localizedName, this has no initializer, so a QuestData created with
        /// new in code holds null here until it is assigned. Check for null before reading it.
        /// </summary>
        public string locationData;
    }
}
