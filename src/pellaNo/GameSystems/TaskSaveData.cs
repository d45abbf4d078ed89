/*
 * Serializable per-task progress: clicks made, cooldown left, active and disabled flags.
 */
namespace pellaNo.GameSystems
{
    [System.Serializable]
    public class TaskSaveData
    {
        public int totalClicks;
        public uint cooldownLeft;
        public bool isActive;
        public bool isDisabled;
    }
}
