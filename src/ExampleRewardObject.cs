/*
 * When triggered, a reward object plays a pop sound. If any HUD is showing, it credits the reward
 * at once. Otherwise it sends a particle from its screen position to the HUD status icon for its
 * type and credits the reward when the particle arrives.
 */
using UnityEngine;
using System;
using pellaNo.Objects;
using pellaNo.Rendering;
using pellaNo.Manager;

public class ExampleRewardObject : RewardObject
{
  public GameObject rewardParticle;

  protected override void OnTriggered() {
    KwAudioManager.GetInstance().PlayAudioByName("object_pop");
    //Play audio and tween for reward type.
    if (!HudController.GetInstance().IsShowAnyHud()) {
      for (int i = 0; i < 1; i++) {
        GameObject particleObject = UnityEngine.Object.Instantiate(rewardParticle) as GameObject;
        HudController.GetInstance().AddEffect(particleObject);
        // The lambda passed here runs AddReward, so the reward is credited only through this
        // particle's callback.
        particleObject.GetComponent<RewardParticleController>()
          .Initialize(this.RewardType, Camera.main.WorldToScreenPoint(this.transform.position),
          HudController.GetInstance().GetStatusIconPosition(this.RewardType), () => { this.AddReward(); }, UnityEngine.Random.Range(0.4f, 0.8f));
      }
    }
    else {
      this.AddReward();
    }
  }

  /// <summary>
  /// Adds Value to the player stat matching RewardType, or advances the active project for
  /// "project". Any other type credits nothing, though the sound still plays.
  /// </summary>
  private void AddReward() {
    KwAudioManager.GetInstance().PlayAudioByName("exp_get");
    switch (RewardType) {
      case "cash":
        KwGameManager.Instance.PlayerInfo.Coin += Value;
        break;

      case "diamond":
        KwGameManager.Instance.PlayerInfo.Diamond += Value;
        // Diamond and energy changes also post an action afterward; cash and xp changes do not.
        KwActionService.GetInstance().PostAction();
        break;

      case "xp":
        KwGameManager.Instance.PlayerInfo.XP += Value;
        break;

      case "energy":
        KwGameManager.Instance.PlayerInfo.Vitality += Value;
        KwActionService.GetInstance().PostAction();
        break;

      case "project":
        gtProjectManager.Instance.ProgressActiveProject(Value);
        break;
      default:
        break;
    }
  }
}
