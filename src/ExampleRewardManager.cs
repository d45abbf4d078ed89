/*
 * Spawns a reward for each QuestDataManager reward callback. The reward appears at the world point
 * under a screen spot 200 pixels left of the right edge and 200 up.
 */
using UnityEngine;
using pellaNo;
using pellaNo.Manager;

public class ExampleRewardManager : gtRewardManager
{
  // Use this for initialization
  void Start()
  {
    // The callback is registered only if QuestDataManager already exists when Start runs.
    if (QuestDataManager.Exists() == true)
    {
      QuestDataManager.Instance.AddRewardCallback(GenerateQuestReward);
    }
  }

  public void GenerateQuestReward(QuestRewardData reward)
  {
    Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - 200.0f, 200.0f, 0));
    GenerateReward(position, reward.rewardId.Hash(), reward.rewardAmount);
  }
}
