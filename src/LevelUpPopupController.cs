/*
 * Shows the level-up popup once scene loading ends. It pans the camera near the player avatar,
 * moves the avatar onto the Hud sorting layer beside the popup, fills the reward rows from the
 * next level's data and dims the background. SetData must be called first; it schedules
 * ShowPopupSequence, which records the camera position and the avatar's local position and sorting
 * order so that OnClickOK and ResetPlayerObject can restore them. Animation and iTween callbacks
 * drive the middle steps: DidShowRibbon slides avatar and popup apart, OnCompleteMove resumes the
 * animation, and OnCompleteExpand reveals the rewards. Rewards collected in lstReward are granted
 * only after OK hides the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pellaNo.Objects;
using pellaNo.Manager;
using pellaNo.Rendering;
using pellaNo.iOS;
using UnityEngine.iOS;
using Holoville.HOTween;
using System.Linq;
using UnityEngine.UI;

public class LevelUpPopupController : PopupBase
{
    [SerializeField] private Text _txtContent;
    [SerializeField] private Animation animation;

    [SerializeField] GameObject _rewardParent;
    [SerializeField] RewardItemController _xpRewardCtrl;
    [SerializeField] RewardItemController _energyStatusCtrl;
    [SerializeField] RewardItemController _energyRewardCtrl;
    [SerializeField] RewardItemController _coinRewardCtrl;
    [SerializeField] RewardItemController _diamondRewardCtrl;

    /// <summary>
    /// Rewards to grant on OK. The list is cleared and refilled on every ShowPopupSequence run, and
    /// read only in the HidePopup callback.
    /// </summary>
    private List<gtProjectManager.ProjectReward> lstReward;
    
    [SerializeField] private ParticleSystem effect1;
    [SerializeField] private ParticleSystem effect2;
    [SerializeField] private ParticleSystem effect3;

    private System.Action _onClickOK;

    bool isHaveCoin = false;
    bool isHaveXp = false;
    bool isHaveEnergy = false;
    bool isHaveDiamond = false;
    
    /// <summary>
    /// Avatar sorting order saved by MovePlayerObject and put back by ResetPlayerObject.
    /// </summary>
    private int tempSortingOrder;
    private Vector3 lastPlayerLocalPosition;
    /// <summary>
    /// Camera position taken before any panning, so OnClickOK can return the camera there.
    /// </summary>
    private Vector3 lastCameraPosition;
    /// <summary>
    /// Camera x minus avatar x. It is measured once in SetData and reused by MovePlayerObject and
    /// DidShowRibbon, where its sign picks the side.
    /// </summary>
    private float cameraOffset;
    
    /// <summary>
    /// {0} is filled with the old level and {1} with the new LevelId.
    /// </summary>
    private string contentFormat = "レベルが {0} から {1} に上がりました！";

    public void SetData(int oldLv, KwLevelData nextLevelData, KwLevelData lastLevelData, bool isMax,
        System.Action OnClickOK)
    {
        // Runs on the game manager rather than on this object because the object is deactivated
        // below, and an inactive GameObject cannot start coroutines.
        KwGameManager.BeginCoroutine(CheckSceneLoading(() =>
        {
            animation = GetComponent<Animation>();

            gameObject.SetActive(false);
            lastCameraPosition = Camera.main.GetComponent<SceneCamera>().transform.position;
            cameraOffset = lastCameraPosition.x - KwGameManager.GetInstance().PlayerAvatarObject.transform.position.x;

            animation.enabled = false;
            float panningDuration = 0;
            // Pans only when the avatar is more than 250 units from the camera. Example: camera x
            // 100 and avatar x 500 give an offset of -400, so the camera pans to avatar x + 250
            // (750), 10 units back in z. The popup then waits 0.5 s for the 0.3 s pan.
            if (cameraOffset < -250)
            {
                Camera.main.GetComponent<SceneCamera>().PanCameraTo(KwGameManager.GetInstance().PlayerAvatarObject.transform.position - Vector3.forward * 10 + Vector3.right * 250, .3f);
                panningDuration = 0.5f;
            }
            else if (cameraOffset > 250)
            {
                Camera.main.GetComponent<SceneCamera>().PanCameraTo(KwGameManager.GetInstance().PlayerAvatarObject.transform.position - Vector3.forward * 10 - Vector3.right * 250, .3f);
                panningDuration = 0.5f;
            }

            KwGameManager.BeginCoroutine(ShowPopupSequence(panningDuration, oldLv, nextLevelData, lastLevelData, isMax, OnClickOK));
        }));
    }

    public void DidShowRibbon()
    {
        // Pauses the popup animation while avatar and popup slide to opposite sides. With a
        // negative cameraOffset the popup moves to local x -250 and the avatar to world x 250;
        // otherwise the signs are reversed.
        animation.enabled = false;
        float offset = 250;
        if (cameraOffset < 0)
        {
            offset = -250;
        }
        iTween.MoveTo(KwGameManager.GetInstance().PlayerAvatarObject.gameObject, iTween.Hash("x", -offset, "time", 0.3f, "islocal", false, "easetype", iTween.EaseType.easeOutCirc));
        // iTween sends OnCompleteMove to this object by name when the move ends, which re-enables
        // the animation.
        iTween.MoveTo(gameObject, iTween.Hash("x", offset, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutCirc, "oncomplete", "OnCompleteMove"));
    }

    private void OnCompleteMove()
    {
        animation.enabled = true;
    }

    private IEnumerator ShowPopupSequence(float panningDuration, int oldLv, KwLevelData nextLevelData, KwLevelData lastLevelData, bool isMax, System.Action OnClickOK)
    {
        // Waits for any camera pan started in SetData before showing anything.
        yield return new WaitForSeconds(panningDuration);
        gameObject.SetActive(true);
        animation.enabled = true;

        KwAudioManager.GetInstance().PlayAudioByName("level_up");

        // The avatar is moved before the popup so the popup can take the avatar's new x.
        MovePlayerObject();
        transform.position = new Vector3(KwGameManager.GetInstance().PlayerAvatarObject.transform.position.x, transform.position.y, transform.position.z);
        // Puts effect3 at the popup's local x, keeping its own y and z.
        effect3.transform.localPosition = new Vector3(transform.localPosition.x, effect3.transform.localPosition.y, effect3.transform.localPosition.z);
        effect3.gameObject.SetActive(true);
        animation.Play();
        
        if (lstReward == null)
        {
            lstReward = new List<gtProjectManager.ProjectReward>();
        }
        lstReward.Clear();
        _onClickOK = OnClickOK;
        isHaveXp = nextLevelData.GiveXp > 0 ? true : false;
        isHaveEnergy = nextLevelData.GiveEnergy > 0 ? true : false;
        isHaveCoin = nextLevelData.GiveCash > 0 ? true : false;
        isHaveDiamond = nextLevelData.GiveDiamond > 0 ? true : false;
        // Gives effect1 the same render queue and sorting order as effect2, so both particle
        // systems draw at one depth.
        effect1.GetComponent<Renderer>().material.renderQueue = effect2.GetComponent<Renderer>().material.renderQueue;
        effect1.GetComponent<Renderer>().sortingOrder = effect2.GetComponent<Renderer>().sortingOrder;
        // The energy row is always shown. When the level gives no energy, the amount falls back to
        // the new level's Vitality. Example: GiveEnergy 0, Vitality 30 and previous Vitality 25
        // show 25 → 30 and add an energy reward of 30.
        if (!isHaveEnergy) isHaveEnergy = true;
        UpdateRewardData(isHaveXp, nextLevelData.GiveXp,
                isHaveEnergy, nextLevelData.GiveEnergy > 0 ? nextLevelData.GiveEnergy : nextLevelData.Vitality, lastLevelData.Vitality,
                isHaveCoin, nextLevelData.GiveCash,
                isHaveDiamond, nextLevelData.GiveDiamond);
        _txtContent.text = string.Format(contentFormat, oldLv, nextLevelData.LevelId);
        // Reward rows stay hidden until the expand animation calls OnCompleteExpand.
        _rewardParent.SetActive(false);
        
        // Waits again for scene loading, then dims the background through ShowPopup.
        StartCoroutine(CheckSceneLoading(() =>
        {
            ShowPopup(0.5f, () =>
            {
            });
        }));
    }

    public void OnCompleteExpand()
    {
        // Clears the guard set in ShowPopup so the popup can be shown again.
        isPlaying = false;
        _rewardParent.SetActive(true);
    }

    public override void ShowPopup(float time, System.Action onFinish)
    {
        // isPlaying blocks a second show until OnCompleteExpand clears it.
        if (isPlaying)
        {
            return;
        }
        isPlaying = true;

        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        // Caches the dim layer's Image on first use, then fades its alpha to 0.5 over 0.5 s.
        if (alphaBkgr == null) alphaBkgr = alpha.GetComponent<Image>();
        Color dimColor = alphaBkgr.color;
        dimColor.a = 0.5f;
        HOTween.To(alphaBkgr, 0.5f, new TweenParms().Prop("color", dimColor).Ease(EaseType.Linear));
        alpha.SetActive(true);

        if (baseObject != null)
        {
            baseObject.SetActive(true);
        }
    }
    private void MovePlayerObject()
    {
        FlashScene avatarScene = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<FlashScene>();
        lastPlayerLocalPosition = avatarScene.transform.localPosition;
        // Clamps the avatar's world x to -cameraOffset within [-250, 250]; an offset of -400 puts
        // the avatar at x 250. The local position is saved first because ResetPlayerObject
        // restores the local value, not the world one.
        avatarScene.transform.position = new Vector3(Mathf.Max(Mathf.Min(-cameraOffset, 250), -250), avatarScene.transform.position.y, avatarScene.transform.position.z);
        // Moves the avatar into the Hud sorting layer at order 50 and into the UI layer, keeping
        // the previous order for ResetPlayerObject.
        avatarScene.SetSortingLayer("Hud");
        tempSortingOrder = avatarScene.LayerSortingOrder;
        avatarScene.SetSortingOrder(50);
        avatarScene.gameObject.layer = LayerMask.NameToLayer("UI");
        avatarScene.GetComponent<Animator>().Play("22");
    }

    private IEnumerator CheckSceneLoading(System.Action onFinish)
    {
        // Checks once per frame end; if IsLoading never clears, onFinish never runs.
        while (KwGameManager.GetInstance().IsLoading)
        {
            yield return new WaitForEndOfFrame();
        }
        onFinish();
    }

    /// <summary>
    /// Each true flag adds one named entry to lstReward and sets its row text, and rows with a
    /// false flag are hidden. _energyStatusCtrl shows the last energy and the new energy, and is
    /// not toggled here.
    /// </summary>
    private void UpdateRewardData(bool isHaveXp, int xp, bool isHaveEnergy, int energy, int lastenergy, bool isHaveCoin, int coin, bool isHaveDiamond, int diamond)
    {
        if (isHaveXp)
        {
            AddRewardToList("xp", xp);
            _xpRewardCtrl.SetInfo("+" + xp);
        }
        if (isHaveEnergy)
        {
            AddRewardToList("energy", energy);
            _energyStatusCtrl.SetInfo("体力：" + lastenergy + " → " + energy);
            _energyRewardCtrl.SetInfo("+" + energy);
        }
        if (isHaveCoin)
        {
            AddRewardToList("cash", coin);
            _coinRewardCtrl.SetInfo("+" + coin);
        }
        if (isHaveDiamond)
        {
            AddRewardToList("diamond", diamond);
            _diamondRewardCtrl.SetInfo("+" + diamond);
        }
        _xpRewardCtrl.gameObject.SetActive(isHaveXp);
        _energyRewardCtrl.gameObject.SetActive(isHaveEnergy);
        _coinRewardCtrl.gameObject.SetActive(isHaveCoin);
        _diamondRewardCtrl.gameObject.SetActive(isHaveDiamond);
    }

    private void AddRewardToList(string rewardName, int amount)
    {
        // The name is hashed with gtHelpers.Hash when the reward is granted in OnClickOK.
        gtProjectManager.ProjectReward reward = new gtProjectManager.ProjectReward();
        reward.Name = rewardName;
        reward.BonusValue = amount;
        lstReward.Add(reward);
    }

    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // Restores the avatar first. The camera then goes to each open chat window if a character
        // is talking, or else back to the position saved in SetData.
        ResetPlayerObject();
        if(KwGameManager.Instance.IsCharacterTalking)
        {
            foreach (var item in KwChatUIManager.Instance.m_chatWindows)
            {
                if (item.ChatWindow.animState == KwChatUIObject.ChatWindowState.Opened)
                {
                    item.ZoomCameraToChat();
                }
            }
        }
        else
        {
            Camera.main.GetComponent<SceneCamera>().PanCameraTo(lastCameraPosition, .3f);
        }
        // Rewards spawn at the pointer's world position only after the popup finishes hiding, and
        // then the caller's callback runs.
        HidePopup(0.3f, () =>
        {
            for (int i = 0; i < lstReward.Count; i++)
            {
                gtProjectManager.ProjectReward reward = lstReward[i];
                // BonusValue is cast to int when the reward is granted.
                gtRewardManager.Instance.GenerateReward((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition), gtHelpers.Hash(reward.Name), (int)reward.BonusValue);
            }
            if (_onClickOK != null)
            {
                _onClickOK();
            }
        });
    }

    private void ResetPlayerObject()
    {
        // Undoes MovePlayerObject by restoring the default layers, the saved sorting order and the
        // saved local position. It then forces the animator to refresh the avatar's motion after
        // the clip played in MovePlayerObject.
        KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<FlashScene>().SetSortingLayer("Default");
        KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<FlashScene>().SetSortingOrder(tempSortingOrder);
        KwGameManager.GetInstance().PlayerAvatarObject.layer = LayerMask.NameToLayer("Default");
        KwGameManager.GetInstance().PlayerAvatarObject.transform.localPosition = lastPlayerLocalPosition;
        Animator animator = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<Animator>();
        animator.GetBehaviour<PlayerBehaviour>().ForceUpdateMotion(animator);
    }
}
