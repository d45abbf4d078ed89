/*
 * Builds the quest screen's display data and hands it to QuestUIListController. Each show calls
 * GetQuestData, which turns every active quest from QuestDataManager into a KwQuestUIData with
 * rewards, goal lines and a completed-goal count, and hiding clears the rows only after the hide
 * animation ends. The static Instance, set in Awake and cleared in OnDestroy, is used by the list
 * and item controllers to get their delay coroutine, so it must exist while the list is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine.UI;

/// <summary>
/// Flattened per-quest view data; Id holds the quest's position in the active list.
/// </summary>
public class KwQuestUIData
{
    public int Id;
    public string Name;

    public int XpReward;
    public int EnergyReward;
    public int CoinReward;
    public int DiamondReward;

    public uint TimeRemain;

    public int CurrentProgess;
    public int TotalProgess;

    public ActiveQuest activeQuest;
    public List<KwQuestGoalData> lstGoal;
}

public class KwQuestGoalData
{
    public bool IsClear;
    public string Description;
}

public class QuestUIController : HudControllerBase
{
    [SerializeField]
    private GameObject _baseObject;
    [SerializeField]
    private QuestUIListController questUIListCtrl;

    [SerializeField]
    private Button _btnClose;

    private List<KwQuestUIData> lstQuestUIData;

    public static QuestUIController Instance
    {
        get; set;
    }

    private void Awake()
    {
        Instance = this;
        _btnClose.onClick.AddListener(OnCloseView);
    }

    void OnCloseView()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HudController.GetInstance().HideCurrentShownHud();
    }

    /// <summary>
    /// Without a QuestDataManager the list stays empty and InitData still runs, which removes old
    /// rows.
    /// </summary>
    void GetQuestData()
    {
        if (lstQuestUIData == null)
        {
            lstQuestUIData = new List<KwQuestUIData>();
        }
        lstQuestUIData.Clear();
        if (gtSingleton<QuestDataManager>.Exists())
        {
            var activeQuests = gtSingleton<QuestDataManager>.Instance.GetActiveQuests();
            for (int i = 0; i < activeQuests.Count; i++)
            {
                var quest = activeQuests[i];
                KwQuestUIData data = new KwQuestUIData();
                data.activeQuest = quest;
                data.Id = i;
                data.Name = quest.linkedQuest.questName;
                data.XpReward = 0;
                data.EnergyReward = 0;
                data.CoinReward = 0;
                data.DiamondReward = 0;

                // Only the four known reward ids are read and others are ignored; a repeated id
                // keeps the last amount, so cash rewards of 50 then 20 show 20.
                foreach (var outcome in quest.linkedQuest.successOutcome.outcomeRewards)
                {
                    if (outcome.rewardId == "cash")
                    {
                        data.CoinReward = outcome.rewardAmount;
                    }
                    else if (outcome.rewardId == "gems")
                    {
                        data.DiamondReward = outcome.rewardAmount;
                    }
                    else if (outcome.rewardId == "xp")
                    {
                        data.XpReward = outcome.rewardAmount;
                    }
                    else if (outcome.rewardId == "energy")
                    {
                        data.EnergyReward = outcome.rewardAmount;
                    }
                }
                // TotalProgess counts every active goal and CurrentProgess gains one per completed
                // goal, so 2 of 3 complete shows 2/3.
                data.TotalProgess = activeQuests[i].activeGoals.Count;
                data.lstGoal = new List<KwQuestGoalData>();
                for (int j = 0; j < activeQuests[i].activeGoals.Count; j++)
                {
                    var goal = activeQuests[i].activeGoals[j];
                    KwQuestGoalData goalData = new KwQuestGoalData();
                    goalData.Description = goal.linkedGoal.goalName;

                    // Each project instance whose definition name equals goalHashValue1 appends
                    // its own remaining-time suffix, so several matches append several suffixes.
                    foreach (var item in gtStaticComponent<gtProjectManager>.Instance.ProjectInstances)
                    {
                        if (item.ProjectDefinition.Name == goal.linkedGoal.goalHashValue1)
                        {
                            uint EndTime2 = item.StartTime + (uint)item.ProjectRole.TimeSeconds;
                            string remain = UpdateRemainTime(EndTime2);
                            goalData.Description = goalData.Description + " (残り時間：" + remain + "）";
                        }
                    }

                    if (activeQuests[i].activeGoals[j].currentStatus == GoalStatus.Complete)
                    {
                        goalData.IsClear = true;
                        data.CurrentProgess++;
                    }
                    else
                    {
                        goalData.IsClear = false;
                    }
                    data.lstGoal.Add(goalData);
                }
                lstQuestUIData.Add(data);
            }
        }
        questUIListCtrl.InitData(lstQuestUIData);
    }

    /// <summary>
    /// Formats the seconds until an absolute end time, leaving out zero hours or minutes but always
    /// keeping seconds. The span is clamped to 0 when the end has passed, since unsigned
    /// subtraction would wrap. For 3725 s left: h=1, rest 125, m=2, rest 5, giving 1h2m5s.
    /// </summary>
    private string UpdateRemainTime(uint span)
    {
        uint now = (uint)gtHelpers.SecondsSince1970(false);
        span = span > now ? span - now : 0;

        string time = string.Empty;
        uint h = span / 3600;
        span -= 3600 * h;
        uint m = span / 60;
        span -= 60 * m;

        if (h > 0)
            time += h + "h";

        if (m > 0)
            time += m + "m";

        time += span + "s";

        return time;
    }

    public override void StartShowAnimation(float time = 0.5F)
    {
        base.StartShowAnimation(time);
        // Data is rebuilt on every show, so the screen reflects quest state at open time.
        GetQuestData();
    }

    public override void HudHideAnimation(float time = 0.5f, System.Action onFinish = null)
    {
        // Rows are destroyed inside the completion callback, so they stay visible during the hide
        // animation, and onFinish runs after the cleanup.
        base.HudHideAnimation(time, () =>
                              {
            RemoveCurrentContents();
            if (onFinish != null)
            {
                onFinish();
            }
        });
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Callers run this with their own StartCoroutine, so it executes on the calling object;
    /// WaitForSeconds uses scaled time.
    /// </summary>
    public IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);
        if (onFinish != null)
        {
            onFinish();
        }
    }

    void RemoveCurrentContents()
    {
        questUIListCtrl.ResetData();
    }
}
