/*
 * Keeps a stack of on-screen quest panels in step with QuestDataManager, and logs or forwards the
 * manager's other quest callbacks. Initialize finds the "questUI" canvas and registers the
 * callbacks. SetQuestUiObject supplies the panel prefab. Whichever of these two runs second
 * replays the quests that are already active, so the panels appear whatever the call order. Each
 * started quest gets a GoalItem in m_goals, stacked downward from the canvas's top-left corner;
 * collection or failure removes a panel and restacks the rest, and completed quests queue in
 * m_completedQuests for GetNextCompletedQuest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pellaNo;
using pellaNo.Objects;
using pellaNo.Manager;
using pellaNo.UI;
using KWProject;

public class ExampleQuestUIManager : gtSingleton<ExampleQuestUIManager> {

  /// <summary>
  /// Pairs one instantiated panel with its display component and the quest it shows; the callbacks
  /// find entries through goalData, by idHash or by goal reference.
  /// </summary>
  private class GoalItem
  {
    public GameObject goalItem = null;
    public ExampleGoalUIObject goalDisplayObject = null;
    public ActiveQuest goalData = null; 
  }

  /// <summary>
  /// Prefab cloned once per started quest; while it is null, QuestGotStarted creates no panels.
  /// </summary>
  private GameObject m_questUIObject = null;
  private gtCanvas m_questUICanvas = null;
  /// <summary>
  /// Together with m_uiObjSet, lets whichever of Initialize and SetQuestUiObject runs second do the
  /// replay of active quests.
  /// </summary>
  private bool m_initialized = false;
  private bool m_uiObjSet = false;

  /// <summary>
  /// Used by QuestGotStarted: StartUp receives m_goals.Count - maxQuestNum + 1, which with 3 gives
  /// -2 for the first panel, -1 for the second and 0 for the third.
  /// </summary>
  public readonly int maxQuestNum = 3;

  /// <summary>
  /// Panels in on-screen order, top first; placing a new panel reads the last entry's position and
  /// height.
  /// </summary>
  private List<GoalItem> m_goals = new List<GoalItem>();

  /// <summary>
  /// Completed but not yet collected quests, oldest first; QuestCollected removes the collected one.
  /// </summary>
  private List<ActiveQuest> m_completedQuests = new List<ActiveQuest>();

    public ExampleQuestUIManager()
  {
  }

  /// <summary>
  /// Only the first non-null prefab is kept and later calls return at once. If Initialize has
  /// already run, each active quest gets its panel, is queued as completed when it has no fewer
  /// completed goals than active goals (skipping a quest already queued), and has each complete
  /// goal marked on its panel.
  /// </summary>
  public void SetQuestUiObject(GameObject objectForUi)
  {
    if (objectForUi == null || m_uiObjSet == true) return;

    m_questUIObject = objectForUi;
    m_uiObjSet = true;

    if (m_initialized == true && QuestDataManager.Exists() == true)
    {
      List<ActiveQuest> quests = QuestDataManager.Instance.GetActiveQuests();

      for (int i = 0; i < quests.Count; ++i)
      {
        QuestGotStarted(quests[i]);

        // For example, a quest with 3 active goals and 3 completed is queued, while one with 2 of
        // 3 is not.
        if (QuestDataManager.Instance.GetNumGoalsCompleted(quests[i].idHash) >= quests[i].activeGoals.Count && !m_completedQuests.Contains(quests[i]))
        {
          m_completedQuests.Add(quests[i]);
        }

        for (int j = 0; j < quests[i].activeGoals.Count; ++j)
        {
          if (quests[i].activeGoals[j].currentStatus == GoalStatus.Complete)
          {
            QuestGoalCompleted(quests[i].activeGoals[j]);
          }
        }
      }
    }
  }

  /// <summary>
  /// Runs once. The canvas is kept across scene changes, drawn as a screen-space overlay and
  /// started here directly. Callbacks are registered only if QuestDataManager exists at this
  /// moment.
  /// </summary>
  public void Initialize()
  {
    if (m_initialized == true) return;

    m_questUICanvas = GameObject.Find("questUI").GetComponent<gtCanvas>();
    m_questUICanvas.keepOnSceneChange = true;
    m_questUICanvas.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
    m_questUICanvas.Start();


    if (QuestDataManager.Exists() == true)
    {
      QuestDataManager.Instance.AddQuestStartCallback(QuestGotStarted);
      QuestDataManager.Instance.AddGoalCompleteCallback(QuestGoalCompleted);
      QuestDataManager.Instance.AddGoalResetCallback(QuestGoalReset);
      QuestDataManager.Instance.AddQuestCompleteCallback(QuestCompleted);
      QuestDataManager.Instance.AddQuestCollectedCallback(QuestCollected);
      QuestDataManager.Instance.AddQuestFailedCallback(QuestFailed);
      QuestDataManager.Instance.AddVariableAdjustCallback(QuestChangedVar);
      QuestDataManager.Instance.AddRewardCallback(QuestRewarded);
      QuestDataManager.Instance.AddEventCallback(QuestTriggeredEvent);
      QuestDataManager.Instance.AddSaveTriggerCallback(QuestTriggerSave);
    }

    // Set before the replay below; once it is set, a later SetQuestUiObject replays the active
    // quests itself.
    m_initialized = true;

    // Replays only when the prefab was supplied earlier. This path queues completed quests without
    // the Contains check that SetQuestUiObject uses.
    if (m_uiObjSet == true && QuestDataManager.Exists() == true)
    {
      List<ActiveQuest> quests = QuestDataManager.Instance.GetActiveQuests();

      for (int i = 0; i < quests.Count; ++i)
      {
        QuestGotStarted(quests[i]);

        if (QuestDataManager.Instance.GetNumGoalsCompleted(quests[i].idHash) >= quests[i].activeGoals.Count)
        {
          m_completedQuests.Add(quests[i]);
        }

        for (int j = 0; j < quests[i].activeGoals.Count; ++j)
        {
          if (quests[i].activeGoals[j].currentStatus == GoalStatus.Complete)
          {
            QuestGoalCompleted(quests[i].activeGoals[j]);
          }
        }
      }
    }
  }

  /// <summary>
  /// Destroys each panel and its display object, skipping entries with no panel, then the shared
  /// canvas, before the base cleanup.
  /// </summary>
  protected override void Cleanup()
  {
    for (int i = 0; i < m_goals.Count; ++i)
    {
      if (m_goals[i].goalItem != null)
      {
        UnityEngine.Object.Destroy(m_goals[i].goalDisplayObject.gameObject);
        UnityEngine.Object.Destroy(m_goals[i].goalItem.gameObject);
      }
    }

    m_goals.Clear();
    UnityEngine.Object.Destroy(m_questUICanvas.gameObject);
    base.Cleanup();
  }


  /// <summary>
  /// Turns a position measured from the canvas's top-left corner into one relative to its centre.
  /// On an 800x600 canvas, (15,-80) becomes (-385,220).
  /// </summary>
  private Vector2 Reposition(Vector2 position)
  {
    position.x -= m_questUICanvas.Dimensions.x / 2.0f;
    position.y += m_questUICanvas.Dimensions.y / 2.0f;
    return position;
  }

  /// <summary>
  /// Peeks at the oldest queued completed quest without removing it. Returns null when the queue is
  /// empty or its head is null.
  /// </summary>
  public ActiveQuest GetNextCompletedQuest()
  {
    if (m_completedQuests != null && m_completedQuests.Count > 0 && m_completedQuests[0] != null)
    {
      return m_completedQuests[0];
    }
    return null;
  }

  /// <summary>
  /// Builds and parents a panel for the quest. The first panel sits at (15,-80) from the top-left
  /// corner.
  /// </summary>
  private void QuestGotStarted(ActiveQuest quest)
  {
    if (m_questUIObject == null) return;

    GoalItem item = new GoalItem();
    item.goalItem = UnityEngine.Object.Instantiate(m_questUIObject);
    item.goalItem.transform.SetParent(m_questUICanvas.transform);
    
    if (m_goals.Count == 0)
    {
      item.goalItem.transform.localPosition = Reposition(new Vector3(15.0f, -80.0f, 0.0f));
    }
    else
    {
      // Each later panel goes 25 units below the bottom of the previous panel's background. A
      // previous panel at y 220 with a background 100 tall puts the new one at 95.
      float yOffset = m_goals[m_goals.Count - 1].goalItem.transform.localPosition.y - m_goals[m_goals.Count - 1].goalDisplayObject.background.Dimensions.y - 25.0f;
      Vector2 panelPosition = Reposition(new Vector3(15.0f, 0.0f));
      item.goalItem.transform.localPosition = new Vector3(panelPosition.x, yOffset, 0.0f);
    }

    item.goalDisplayObject = item.goalItem.GetComponent<ExampleGoalUIObject>();
    item.goalDisplayObject.StartUp(quest, m_goals.Count - maxQuestNum + 1);

    // A touch-down on the panel reaches GoalNodeTouched, which finds the panel again by the event
    // target.
    item.goalDisplayObject.AddCallback(ETouchEvent_Type.Down, new gtEventHandler.CallbackFunction(GoalNodeTouched));

    item.goalData = quest;
    m_goals.Add(item);
  }

  /// <summary>
  /// Opens or closes the touched panel and tweens the backgrounds of every panel below it by Height
  /// - 40. They move down over 500 ms on opening and back up over 850 ms on closing. With Height
  /// 200 the shift is 160 units. Panels in neither the Closed nor the Open state are left alone.
  /// </summary>
  private void GoalNodeTouched(gtEvent pEvent)
  {
    gtTouchEvent touch = (gtTouchEvent)pEvent;

    for (int i = 0; i < m_goals.Count; ++i)
    {
      if (System.Object.ReferenceEquals(touch.Target, m_goals[i].goalItem) == true)
      {
        float yOffset = m_goals[i].goalDisplayObject.Height - 40.0f;

        if (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Closed)
        {
          m_goals[i].goalDisplayObject.OpenBox(true);
          
          for (int j = i + 1; j < m_goals.Count; ++j)
          {
            gtTweener.AddTween(m_goals[j].goalDisplayObject.background, 500, gtTweener.EProgressStyle.EaseInOut)
              .TweenY(m_goals[j].goalDisplayObject.background.transform.localPosition.y - yOffset);
          }

        }
        else if (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Open)
        {
          m_goals[i].goalDisplayObject.CloseBox(true);
          
          for (int j = i + 1; j < m_goals.Count; ++j)
          {
            gtTweener.AddTween(m_goals[j].goalDisplayObject.background, 850, gtTweener.EProgressStyle.EaseInOut)
              .TweenY(m_goals[j].goalDisplayObject.background.transform.localPosition.y + yOffset);
          }

        }

      }
    }

  }

  /// <summary>
  /// Marks the goal's index as done on every panel whose quest holds this very goal object,
  /// compared by reference.
  /// </summary>
  private void QuestGoalCompleted(ActiveGoal goal)
  {
    for (int i = 0; i < m_goals.Count; ++i)
    {
      for (int j = 0; j < m_goals[i].goalData.activeGoals.Count; ++j)
      {
        if (System.Object.ReferenceEquals(goal, m_goals[i].goalData.activeGoals[j]) == true)
        {
          m_goals[i].goalDisplayObject.SetGoalCompleted(j, true);
        }
      }
    }
  }

  /// <summary>
  /// Clears the goal's done mark using the same reference match as QuestGoalCompleted.
  /// </summary>
  private void QuestGoalReset(ActiveGoal goal)
  {
    for (int i = 0; i < m_goals.Count; ++i)
    {
      for (int j = 0; j < m_goals[i].goalData.activeGoals.Count; ++j)
      {
        if (System.Object.ReferenceEquals(goal, m_goals[i].goalData.activeGoals[j]) == true)
        {
          m_goals[i].goalDisplayObject.SetGoalCompleted(j, false);
        }
      }
    }
  }

  /// <summary>
  /// Appends to the queue, so GetNextCompletedQuest returns quests in completion order.
  /// </summary>
  private void QuestCompleted(ActiveQuest quest)
  {
    m_completedQuests.Add(quest);
    gtLogger.Log("Quest was completed.");
  }

  /// <summary>
  /// Removes the first panel and the first queue entry that match the quest's idHash, then restacks
  /// the remaining panels from (15,-80).
  /// </summary>
  private void QuestCollected(ActiveQuest quest)
  {
    for (int i = 0; i < m_goals.Count; ++i)
    {
      if (quest.idHash == m_goals[i].goalData.idHash)
      {
        UnityEngine.Object.Destroy(m_goals[i].goalItem);
        m_goals.RemoveAt(i);
        break;
      }
    }

    // Removes the collected quest from the completed queue, matched by id hash.
    for (int i = 0; i < m_completedQuests.Count; ++i)
    {
      if (m_completedQuests[i] != null && m_completedQuests[i].idHash == quest.idHash)
      {
        m_completedQuests.RemoveAt(i);
        break;
      }
    }

    Vector2 pos = new Vector3(15.0f, -80.0f);

    for (int i = 0; i < m_goals.Count; ++i)
    {
      m_goals[i].goalItem.transform.localPosition = Reposition(pos);
      // An open panel pushes the next one down by its Height and any other by 80. From -80, an
      // open panel 200 tall puts the next at -280, and a closed one puts it at -160.
      pos.y += (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Open) ? -1.0f * m_goals[i].goalDisplayObject.Height : -80.0f;
    }
  }

  /// <summary>
  /// Works like QuestCollected but also calls the display object's Destroy, and leaves the
  /// completed queue untouched.
  /// </summary>
  private void QuestFailed(ActiveQuest quest)
  {
    for (int i = 0; i < m_goals.Count; ++i)
    {
      if (quest.idHash == m_goals[i].goalData.idHash)
      {
        m_goals[i].goalDisplayObject.Destroy();
        UnityEngine.Object.Destroy(m_goals[i].goalItem);
        m_goals.RemoveAt(i);
        break;
      }
    }

    Vector2 pos = new Vector3(15.0f, -80.0f);

    for (int i = 0; i < m_goals.Count; ++i)
    {
      m_goals[i].goalItem.transform.localPosition = Reposition(pos);
      pos.y += (m_goals[i].goalDisplayObject.CurrentState == GoalUIState.Open) ? -1.0f * m_goals[i].goalDisplayObject.Height : -80.0f;
    }
  }

  /// <summary>
  /// Logs the variable change and passes it on to KwQuestEventHandler.
  /// </summary>
  private void QuestChangedVar(QuestVarChangeData varChange)
  {
    gtLogger.Log(string.Format("A call was made to change game variable {0} with a value of {1}.", varChange.variableName, varChange.variableValue));
    KwQuestEventHandler.VariableChange(varChange);
  }

  /// <summary>
  /// Only logs the reward.
  /// </summary>
  private void QuestRewarded(QuestRewardData reward)
  {
    gtLogger.Log(string.Format("A call was made to give the player a reward or type {0} x{1}.", reward.rewardId, reward.rewardAmount));
  }

  /// <summary>
  /// Logs the event type and passes the event on to KwQuestEventHandler.
  /// </summary>
  private void QuestTriggeredEvent(QuestEventData qEvent)
  {
    gtLogger.Log(string.Format("A call was made to trigger an event of type {0}.", qEvent.eventType));
    KwQuestEventHandler.QuestEvent(qEvent);
  }

  /// <summary>
  /// Asks the game manager to save.
  /// </summary>
  private void QuestTriggerSave()
  {
    gtLogger.Log("Save Triggered.");
    gtGameManager.instance.MarkForSave();
  }
}
