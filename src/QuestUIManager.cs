using UnityEngine;
using System.Collections.Generic;

using pellaNo.Objects;
using pellaNo.UI;
using pellaNo;
using pellaNo.Manager;
using KWProject;

/*
 * This manager keeps track of all the UI elements
 * that refer to the active quest goals. It also acts as our handler
 * for quest events, so anything that needs to be triggered by those
 * events can have its logic done here.
 */
public class QuestUIManager : gtSingleton<QuestUIManager> 
{
    private const float closePanelHeight = -80.0f;
    private const float panelTop = -50;
    private const float panelPadding = 7;

    GameObject m_questUIObject = null;
    gtCanvas m_questUICanvas = null;

    private bool m_initialized = false;
    private bool m_uiObjSet = false;

    private List<GoalItem> m_goals = new List<GoalItem>();

    private List<ActiveQuest> m_completedQuests = new List<ActiveQuest>();

    // <メソッド>

    public readonly int maxQuestNum = 3;
    public readonly float goalPadding = -25.0f;

    /// <summary>
    /// QuestUIManagerが使われている一部のデータが変更された場合、呼びだすメソッド
    /// </summary>
    public void RefreshQuestGoalCompleted()
    {
        List<ActiveQuest> quests = gtSingleton<QuestDataManager>.Instance.GetActiveQuests();

        // Refresh goal chackbox status for each goal of each quest
        for (int nQuestIndex=0; nQuestIndex<quests.Count; ++nQuestIndex)
        {
            for (int nGoalIndex=0; nGoalIndex < quests[nQuestIndex].activeGoals.Count; ++nGoalIndex)
            {
                if (quests[nQuestIndex].activeGoals[nGoalIndex].currentStatus == GoalStatus.Complete)
                {
                    QuestGoalCompleted(quests[nQuestIndex].activeGoals[nGoalIndex]);
                }
            }
        }
    }

    public void SetQuestUiObject(GameObject objectForUi)
    {
        // Bad object passed in
        if (objectForUi == null || m_uiObjSet)
        {
            return;
        }

        m_questUIObject = objectForUi;

        m_uiObjSet = true;

        // Refresh things if quests were loaded before the UI object was loaded
        if (m_initialized && gtSingleton<QuestDataManager>.Exists())
        {
            List<ActiveQuest> quests = gtSingleton<QuestDataManager>.Instance.GetActiveQuests();

            for (int i = 0; i < quests.Count; i++)
            {
                QuestGotStarted(quests[i]);
                if (gtSingleton<QuestDataManager>.Instance.GetNumGoalsCompleted(quests[i].idHash) >= quests[i].activeGoals.Count && !m_completedQuests.Contains(quests[i]))
                {
                    m_completedQuests.Add(quests[i]);
                }

                // Refresh goal chackbox status for each goal of each quest
                for (int g = 0; g < quests[i].activeGoals.Count; g++)
                {
                    if (quests[i].activeGoals[g].currentStatus == GoalStatus.Complete)
                    {
                        QuestGoalCompleted(quests[i].activeGoals[g]);
                    }
                }
            }
        }
    }

	public void Initialize()
    {
        if (m_initialized)
        {
            return;
        }

        // Requires a scene object named "questUI" carrying a gtCanvas, otherwise this throws.
        m_questUICanvas = GameObject.Find("questUI").GetComponent<gtCanvas>();
        m_questUICanvas.keepOnSceneChange = true;
        // A negative sorting order draws the quest panels beneath canvases with the default order.
        m_questUICanvas.canvas.sortingOrder = -1;
        m_questUICanvas.Start();

        // Setup callback triggers for important events
        if (gtSingleton<QuestDataManager>.Exists())
        {
            gtSingleton<QuestDataManager>.Instance.AddQuestStartCallback(QuestGotStarted);
            gtSingleton<QuestDataManager>.Instance.AddGoalCompleteCallback(QuestGoalCompleted);
            gtSingleton<QuestDataManager>.Instance.AddGoalResetCallback(QuestGoalReset);
            gtSingleton<QuestDataManager>.Instance.AddQuestCompleteCallback(QuestCompleted);
            gtSingleton<QuestDataManager>.Instance.AddQuestCollectedCallback(QuestCollected);
            gtSingleton<QuestDataManager>.Instance.AddQuestFailedCallback(QuestFailed);
            gtSingleton<QuestDataManager>.Instance.AddVariableAdjustCallback(QuestChangedVar);
            gtSingleton<QuestDataManager>.Instance.AddRewardCallback(QuestRewarded);
            gtSingleton<QuestDataManager>.Instance.AddEventCallback(QuestTriggeredEvent);
            gtSingleton<QuestDataManager>.Instance.AddSaveTriggerCallback(QuestTriggerSave);
        }

        m_initialized = true;

        // Do any quests still require objects that weren't loaded yet?
        if (m_uiObjSet && gtSingleton<QuestDataManager>.Exists())
        {
            List<ActiveQuest> quests = gtSingleton<QuestDataManager>.Instance.GetActiveQuests();

            for (int i = 0; i < quests.Count; i++)
            {
                QuestGotStarted(quests[i]);
                // A quest whose completed-goal count already covers all its goals is queued, so
                // GetNextCompletedQuest can return it before any completion event fires.
                if (gtSingleton<QuestDataManager>.Instance.GetNumGoalsCompleted(quests[i].idHash) >= quests[i].activeGoals.Count)
                {
                    m_completedQuests.Add(quests[i]);
                }

				// Refresh goal chackbox status for each goal of each quest
				for(int g = 0; g < quests[i].activeGoals.Count; g++)
				{
					if(quests[i].activeGoals[g].currentStatus == GoalStatus.Complete)
					{
						QuestGoalCompleted(quests[i].activeGoals[g]);
					}
				}
            }
            ChangeOverflow();
        }
    }
    
    public void OutsideCleanup()
    {
        for(int i = 0; i < m_goals.Count; i++)
        {
            // Entries whose panel object is already gone are skipped, but the list is still
            // cleared.
            if(m_goals[i].goalItem != null)
            {
                GameObject.Destroy(m_goals[i].goalDisplayObject.gameObject);
                GameObject.Destroy(m_goals[i].goalItem.gameObject);
            }
        }
        m_goals.Clear();

        RefreshPosition();
    }

    protected override void Cleanup()
    {
        for (int i = 0; i < m_goals.Count; i++)
        {
            if (m_goals[i].goalItem != null)
            {
                GameObject.Destroy(m_goals[i].goalDisplayObject.gameObject);
                GameObject.Destroy(m_goals[i].goalItem.gameObject);
            }
        }
        m_goals.Clear();
        GameObject.Destroy(m_questUICanvas.gameObject);
        
        base.Cleanup();
    }
    /* クエスト期限表示を変更する処理 */
    public void RefreshTimeLeft()
    {
        for(int i = 0; i < m_goals.Count; i++)
        {
            if(m_goals[i].goalDisplayObject != null)
                m_goals[i].goalDisplayObject.RefreshTimeLeft(m_goals[i].goalData);
        }
    }

	public ActiveQuest GetNextCompletedQuest()
	{
        // Null is returned when nothing is queued or the first slot is null.
        if (m_completedQuests == null || m_completedQuests.Count <= 0 || m_completedQuests[0] == null)
        {
            return null;
        }
    
		return m_completedQuests[0];
	}

    // </メソッド>

    // <callback系>

    // イベントに割り込んで作った処理
    private void QuestGotStarted(ActiveQuest quest)
    {
        // Quests that start before the UI prefab is set get no panel; SetQuestUiObject or
        // Initialize creates them later.
        if(m_questUIObject == null)
        {
            return;
        }
        GoalItem newItem = new GoalItem();
        newItem.goalItem = GameObject.Instantiate(m_questUIObject);
        newItem.goalItem.transform.SetParent(m_questUICanvas.transform, false);
        float allHintHeight = GetAllHintDisplayHeight();
        if (m_goals.Count == 0) {
            newItem.goalItem.transform.localPosition = Reposition(new Vector3(15, panelTop - allHintHeight));
        } else {
            // Each new panel is stacked below the hints and below every existing panel, so its y
            // drops by the sum of their current UI heights.
            float nextY = panelTop - allHintHeight;
            for(int i = 0; i < m_goals.Count; i++) {
                nextY -= m_goals[i].goalDisplayObject.GetUiHeight();
            }
            Vector2 pos = Reposition(new Vector3(15, nextY));
            newItem.goalItem.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        }

        newItem.goalDisplayObject = newItem.goalItem.GetComponent<ExampleGoalUIObject>();
        // The second argument is the overflow position: with maxQuestNum 3, the first three panels
        // get -2, -1 and 0, and the fourth gets 1, which marks it as overflowed.
        newItem.goalDisplayObject.StartUp(quest, m_goals.Count - maxQuestNum + 1);

        newItem.goalDisplayObject.AddCallback(ETouchEvent_Type.Down, GoalNodeTouched);

        newItem.goalData = quest;
        m_goals.Add(newItem);
    }
    public void HideAllHint() {
        for(int i = 0; i < m_goals.Count; i++) {
            if(m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Open) {
                m_goals[i].goalDisplayObject.CloseBox(true);
            }
        }
    }
    private void GoalNodeTouched(gtEvent pEvent)
    {
        gtTouchEvent touchEvent = (gtTouchEvent)pEvent;

        for (int i = 0; i < m_goals.Count; i++)
        {
            // Only the panel whose root object raised the touch reacts; every other panel is left
            // as it is.
            if (object.ReferenceEquals(touchEvent.Target, m_goals[i].goalItem))
            {
                // Panels past the first maxQuestNum slots are collapsed into an overflow entry, so
                // touching one opens the full quest list instead of toggling the box. With
                // maxQuestNum 3, index 3 gives 1 and index 2 gives 0.
                if (i - maxQuestNum + 1 > 0) {
                    HudController.GetInstance().ShowListQuestUI();
                } else if (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Closed) {
                    m_goals[i].goalDisplayObject.OpenBox(false);
                } else if (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Open) {
                    m_goals[i].goalDisplayObject.CloseBox(false);
                }
            }
        }
        RefreshPosition();
    }

    private void QuestGoalCompleted(ActiveGoal goal)
    {
        // Find which goal was completed
        for (int i = 0; i < m_goals.Count; i++)
        {
            for (int g = 0; g < m_goals[i].goalData.activeGoals.Count; g++)
            {
                // Goals are matched by reference, so a goal object that is equal in value but is a
                // different instance marks nothing.
                if(ReferenceEquals(goal, m_goals[i].goalData.activeGoals[g]))
                {
                    // Mark the goal as complete visually
                    m_goals[i].goalDisplayObject.SetGoalCompleted(g);
                }
            }
        }
    }

    private void QuestGoalReset(ActiveGoal goal)
    {
         // Find which goal was reset
        for (int i = 0; i < m_goals.Count; i++)
        {
            for (int g = 0; g < m_goals[i].goalData.activeGoals.Count; g++)
            {
                if(ReferenceEquals(goal, m_goals[i].goalData.activeGoals[g]))
                {
                    // Mark the goal as incomplete visually
                    m_goals[i].goalDisplayObject.SetGoalCompleted(g, false);
                }
            }
        }
    }

    private void QuestCompleted(ActiveQuest quest)
    {
        // Marked as complete, but have the rewards actually been collected yet?

        m_completedQuests.Add(quest);

        gtLogger.Log("Quest was completed.");
    }

    private void QuestCollected(ActiveQuest quest)
    {
        // Rewards have been collected, so remove the quest from UI
        for (int i = 0; i < m_goals.Count; i++)
        {
            // Matched by id hash; only the first panel with that id is removed.
            if (quest.idHash == m_goals[i].goalData.idHash)
            {
                // Only the instantiated panel object is destroyed here; QuestFailed also calls the
                // display object's own Destroy first.
                GameObject.Destroy(m_goals[i].goalItem);
                m_goals.RemoveAt(i);
                break;
            }
        }
        // Removes the collected quest; nothing happens if it was never queued.
        m_completedQuests.Remove(quest);
        RefreshPosition();
    }

    private void QuestFailed(ActiveQuest quest)
    {
        // Quest was either given up or ran past its time limit, so remove the quest from UI
        for (int i = 0; i < m_goals.Count; i++)
        {
            if (quest.idHash == m_goals[i].goalData.idHash)
            {
                m_goals[i].goalDisplayObject.Destroy();
                GameObject.Destroy(m_goals[i].goalItem);
                m_goals.RemoveAt(i);
                break;
            }
        }
        RefreshPosition();
    }

    // Any time a quest involving game variables alters one in your games variable state. This is where that event would be triggered.
    // This would be the ideal place to refresh server game variables if you wanted to keep perfect sync
    private void QuestChangedVar(QuestVarChangeData varChange)
    {
        gtLogger.Log(string.Format("A call was made to change game variable {0} with a value of {1}.", varChange.variableName, varChange.variableValue));
        KwQuestEventHandler.VariableChange(varChange);

    }

    // Any time a quest has given the player something
    private void QuestRewarded(QuestRewardData reward)
    {
        gtLogger.Log(string.Format("A call was made to give the player a reward or type {0} x{1}.", reward.rewardId, reward.rewardAmount));
    }

    // Any time a quest gives a custom event. This is where you handle it in the game.
    private void QuestTriggeredEvent(QuestEventData qEvent)
    {
        gtLogger.Log(string.Format("A call was made to trigger an event of type {0}.", qEvent.eventType));
        KwQuestEventHandler.QuestEvent(qEvent);
    }

	// A quest is aware of a point where the game should be saved.
	// This isn't something the player should be aware of, it could be when a major goal was completed for example.
    private void QuestTriggerSave()
    {
        gtLogger.Log("Save Triggered.");

        gtGameManager.instance.MarkForSave(false);
    }
    // </callback系>
    private Vector2 Reposition(Vector2 position) {
        // Converts a position measured from the canvas top-left into one relative to its centre:
        // with a 640 by 1136 canvas, (15, -50) becomes (-305, 518).
        position.x -= m_questUICanvas.Dimensions.x/2.0f;
        position.y += m_questUICanvas.Dimensions.y/2.0f;

        return position;
    }
    private float GetAllHintDisplayHeight() {
        float height = 0.0f;
        // With no hint manager present the quest panels start directly at panelTop.
        if(gtSingleton<HintUIManager>.Exists()) {
            height = gtSingleton<HintUIManager>.Instance.GetAllHintDisplayHeight();
        }
        return height;
    }
    public void ChangeOverflow() {
        for(int i = 0; i < m_goals.Count; i++) {
            GoalItem goal = m_goals[i];
            goal.goalDisplayObject.ChangeOverflow(i - maxQuestNum + 1, m_goals.Count-maxQuestNum); 
        }
        // The overflow count is shown only on the first overflowed panel, at index maxQuestNum,
        // and only when there is at least one.
        if(m_goals.Count - maxQuestNum >= 1)
            m_goals[maxQuestNum].goalDisplayObject.SetOverflowNum(m_goals.Count - maxQuestNum);
    }
    public void RefreshPosition() {
        // The extra 15 is added both to the hint offset and between panels, so layout here differs
        // from the placement used when a panel is first created.
        float allHintHeight = GetAllHintDisplayHeight() + 15.0f;
        float nextY = panelTop - allHintHeight;

        for(int i = 0; i < m_goals.Count; i++) {
            GoalItem goal = m_goals[i];
            Vector3 targetPosition;
            Vector2 pos = Reposition(new Vector2(15, nextY));
            targetPosition = new Vector3(pos.x, pos.y, 0);

            // Only the Y position is tweened over 400 units of time with ease-in-out, so panels
            // slide vertically while their X stays where it was first set.
            gtTweener.AddTween(goal.goalDisplayObject.uiObjectRoot, 400, gtTweener.EProgressStyle.EaseInOut, true)
            .TweenY(targetPosition.y,true);

            // Consecutive panels overlap by 15 units, since each step subtracts the panel height
            // minus 15.
            nextY -= goal.goalDisplayObject.GetUiHeight()-15.0f;
        }
    }
    public void OpenBox(int index) {
        m_goals[index].goalDisplayObject.OpenBox(false);
    }
    // <GoalItem class>

    private class GoalItem
    {
        public GameObject goalItem;
        public ExampleGoalUIObject goalDisplayObject;
        public ActiveQuest goalData;
    }

    // </クラス: GoalItem>
}
