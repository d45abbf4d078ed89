using System;
using UnityEngine;
using System.Collections.Generic;

namespace pellaNo.Manager
{
    /// <summary>
    /// The ActiveQuest class contains the information about a single, currently active quest the player has in
    /// their journal.
    /// </summary>
    [Serializable]
    public class ActiveQuest
    {
        /// <summary>
        /// The active goals.
        /// </summary>
        public List<ActiveGoal> activeGoals = new List<ActiveGoal>();

        /// <summary>
        /// The QuestData this is an instance of.
        /// </summary>
        [NonSerialized]
        public QuestData linkedQuest;

        /// <summary>
        /// The QuestData quest id.
        /// </summary>
        public int idHash = 0;

        /// <summary>
        /// The time (in seconds) the quest was started.
        /// </summary>
        public uint startTime;
    }
}
