using System;

namespace pellaNo.Manager
{
    /// <summary>
    /// An ActiveGoal contains information about the progress the player has made on a single goal.
    /// </summary>
    [Serializable]
    public class ActiveGoal
    {
        /// <summary>
        /// A reference to the QuestGoal static data class that this is an instance of.
        /// </summary>
        [NonSerialized]
        public QuestGoalData linkedGoal;

        /// <summary>
        /// The current status of the goal (for example: has it been accepted or completed yet).
        /// </summary>
        public GoalStatus currentStatus;

        /// <summary>
        /// The current progress count for the goal. This is generic enough to be used by any type of goal, since
        /// most goals really just have "do X to Y n out of m times" progress.
        /// </summary>
        public int progressCount;

        /// <summary>
        /// Indication of which NPC requested the goal.
        /// </summary>
        public int optionalNPCIndex = 0;
    }

}
