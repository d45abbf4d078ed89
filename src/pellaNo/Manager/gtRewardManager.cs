/*
 * Spawns reward objects for currency types at a position, keeps a list of the live ones, and
 * triggers the oldest when the list grows past a cap. A reward type, given as a string or its
 * hash, is matched against the game manager's currency types. The matching index picks the prefab,
 * so rewardObjectPrefabs must line up with currencyTypes. Other code takes entries off the list
 * through RemoveRewardObject, and the list also drives TriggerAllRewards and the project progress
 * sum.
 */
using UnityEngine;
using System.Collections.Generic;
using pellaNo.Rendering;
namespace pellaNo.Manager
{
    public class gtRewardManager : pellaNo.Objects.gtStaticComponent<gtRewardManager>
    {
        /// <summary>
        /// Indexed in parallel with gtGameManager.instance.currencyTypes; a slot may be empty, and
        /// using an empty slot is logged as an error.
        /// </summary>
        public RewardObject[] rewardObjectPrefabs = null;
        private List<RewardObject> rewardObjects = new List<RewardObject>();
        public int maximumRewardsOnScreen = 10;
    
        // Hash version
        public virtual void GenerateReward(Vector2 position, string rewardType, int amount)
        {
            this.GenerateReward(position, gtHelpers.Hash(rewardType), amount);
        }

        public virtual void GenerateReward(Vector2 position, int rewardType, int amount)
        {
            if (amount == 0)
            {
                gtLogger.LogWarning("managers", "Generating a reward with an amount of 0! Returning.");
                return;
            }

            // Only the first matching currency type is used; if none matches, the call returns
            // silently without spawning or logging anything.
            for (int i = 0; i < gtGameManager.instance.currencyTypes.Length; i++)
            {
                if (rewardType == gtHelpers.Hash(gtGameManager.instance.currencyTypes[i]))
                {
                    if (rewardObjectPrefabs[i] && rewardObjectPrefabs[i].gameObject.gameObject)
                    {
                        this.rewardObjects.Add((Object.Instantiate(rewardObjectPrefabs[i].gameObject, position, Quaternion.identity) as GameObject).GetComponent<RewardObject>());
                        this.rewardObjects[this.rewardObjects.Count - 1].Initialize(amount, gtGameManager.instance.currencyTypes[i]);

                        // Remove old reward objects if we have too many onscreen
                        if (this.rewardObjects.Count > this.maximumRewardsOnScreen)
                        {
                            // The oldest entries sit at the front of the list, so with a cap of 10
                            // and 12 entries, indices 0 and 1 are triggered.
                            int numOldRewardsToTrigger = this.rewardObjects.Count - this.maximumRewardsOnScreen;
                            for (int j = 0; j < numOldRewardsToTrigger; j++)
                            {
                                this.rewardObjects[j].Trigger();
                            }
                        }
                    }
                    else
                    {
                        gtLogger.LogError("managers", "Trying to generate a reward for \"" + gtGameManager.instance.currencyTypes[i] + "\" without a prefab defined for it in the reward manager.");
                    }
                    return;
                }
            }
        }

        public void TriggerAllRewards()
        {
            for (int i = 0; i < this.rewardObjects.Count; i++)
            {
                this.rewardObjects[i].Trigger();
            }
        }

        public void RemoveRewardObject(RewardObject rewardObject)
        {
            if (this.rewardObjects.Contains(rewardObject))
            {
                this.rewardObjects.Remove(rewardObject);
            }
        }

        public int GetAllUntrggierProjectProgress()
        {
            int progress = 0;
            foreach (RewardObject obj in this.rewardObjects)
            {
                // Sums Value over rewards not yet triggered whose RewardType is exactly "project";
                // an empty list gives 0.
                if (!obj.IsTriggered && obj.RewardType == "project")
                    progress += obj.Value;
            }
            return progress;
        }
    }
}
