using System;
using UnityEngine;
using UnityEngine.UI;
using pellaNo.UI;
using pellaNo;
using pellaNo.GameSystems;
using pellaNo.Manager;

/// <summary>
/// Task marker that expands into a progress bar on click, advances progress on further clicks and
/// contracts on touch-off.
/// </summary>
[Serializable]
public class ExampleTaskUIObject : TaskUIObject
{
  #region Constant const fields

  /// <summary>
  /// The minimum width that the ProgressBar can be.
  /// </summary>
  private const int MinProgressBarWidth = 100;

  /// <summary>
  /// Determines the additional width on each side of the text that should be added to the ProgressBar.
  /// </summary>
  private const int ProgressBarTextPadding = 10;

  /// <summary>
  /// Determines the added width in addition to the minimum width that the Main background should be while expanded.
  /// </summary>
  private const int MainBackExtraSpacing = 100;

  /// <summary>
  /// The time each animation takes to complete.
  /// Unit: Millisecond.
  /// </summary>
  private const int TweenDuration = 350;

  #endregion

  /// <summary>
  /// All possible states of the Task.
  /// </summary>
  private enum TaskState
  {
    /// <summary>
    /// Only Contracted and Expanded accept input; the other states ignore clicks until their tween
    /// callback runs.
    /// </summary>
    Contracted = 0,
    Expanding,
    Expanded,
    Contracting,
    Progressing
  }

  #region Serialized Fields

  /// <summary>
  /// The Main background.
  /// </summary>
  public gtImage MainBack;

  /// <summary>
  /// The image behind the ProgressBar.
  /// </summary>
  public gtImage ProgressBack;

  /// <summary>
  /// The progress bar.
  /// </summary>
  public gtImage ProgressBar;

  /// <summary>
  /// Where the title will be displayed when expanded.
  /// </summary>
  public Text ProgressBarText;

  public gtUIObject ProgressBarMask;

  #endregion Serialized Fields

  #region Dynamic Dimensions

  /// <summary>
  /// This is the width the Main background should be when expanded.
  /// </summary>
  private float mainBackMaxWidth;

  /// <summary>
  /// This is the width the ProgressBar should be when expanded.
  /// </summary>
  private float progressBarMaxWidth;

  /// <summary>
  /// This is the width the ProgressBack should be when expanded.
  /// </summary>
  private float progressBackMaxWidth;

  #endregion Dynamic Dimensions

  #region Contract Dimensions

  /// <summary>
  /// This is the width the Main background should be when contracted.
  /// </summary>
  private float mainBackMinWidth;

  /// <summary>
  /// This is the width the ProgressBar should be when contracted.
  /// </summary>
  private float progressBarMinWidth;

  /// <summary>
  /// This is the width the ProgressBack should be when contracted.
  /// </summary>
  private float progressBackMinWidth;

  /// <summary>
  /// This is the height of the ProgressBarMask.
  /// </summary>
  private float progressBarMaskHeight;

  #endregion

  /// <summary>
  /// Current TaskState
  /// </summary>
  private TaskState taskState;


  public override void SetTaskReference(Task task)
  {
    base.SetTaskReference(task);
    Initialize();
  }

  /// <summary>
  /// Contract starts tweens that may not finish while the object is inactive, so the state may stay
  /// Contracting until shown again.
  /// </summary>
  public override void HideTask()
  {
    Contract();
    gameObject.SetActive(false);
  }

  public override void ShowTask()
  {
    gameObject.SetActive(true);
  }

  public void OnTouchOff()
  {
    switch (taskState)
    {
      case TaskState.Expanded:
        Contract();
        break;
    }
  }

  public void OnClick()
  {
    switch (taskState)
    {
      case TaskState.Contracted:
        Expand();
        break;
      case TaskState.Expanded:
        Progress();
        break;
    }
  }

  /// <summary>
  /// Minimum widths are read from the layout once, after each image's Start, so later expand and
  /// contract tweens return to these sizes.
  /// </summary>
  protected override void Init()
  {
    MainBack.Start();
    ProgressBack.Start();
    ProgressBar.Start();
    ProgressBarMask.Start();
    progressBackMinWidth = ProgressBack.rectTransform.sizeDelta.x;
    progressBarMinWidth = ProgressBar.rectTransform.sizeDelta.x;
    mainBackMinWidth = MainBack.rectTransform.sizeDelta.x;
    progressBarMaskHeight = ProgressBarMask.rectTransform.sizeDelta.y;
    // Bobs the marker 10 units up and down in local space, looping forever.
    iTween.MoveTo(gameObject, iTween.Hash(
      "islocal", true,
      "time", 0.5f,
      "looptype", iTween.LoopType.pingPong,
      "easetype", iTween.EaseType.easeOutExpo,
      "position", transform.localPosition + Vector3.up * 10));
  }

  private void Initialize()
  {
    // Set title
    float textWidth = SetTitle(task.Definition.Text);
    // Text box is sized to the title's preferred width before the padding and minimum below are
    // applied.
    ProgressBarText.rectTransform.sizeDelta = new Vector2(textWidth, ProgressBarText.rectTransform.sizeDelta.y);

    // Set dimension for when it is expanded
    if (textWidth < MinProgressBarWidth)
      textWidth = MinProgressBarWidth;

    // Example: a 60 wide title is raised to 100, so the bar becomes 120 and the main back 220; the
    // back keeps the same margin around the bar as when contracted.
    progressBarMaxWidth = ProgressBarTextPadding * 2 + textWidth;
    progressBackMaxWidth = progressBarMaxWidth + (progressBackMinWidth - progressBarMinWidth);
    mainBackMaxWidth = progressBarMaxWidth + MainBackExtraSpacing;

    // Hide title because it starts contracted
    SetTitleEnabled(false);
  }

  /// <summary>
  /// Expands the progress bar into an envelop like image over the task,
  /// showing the user how far they are to completing it.
  /// </summary>
  private void Expand()
  {
    // Change state to Expanding to stop user input.
    taskState = TaskState.Expanding;

    // Tween Main back to its larger width.

    gtTweener.AddTween(MainBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(mainBackMaxWidth, MainBack.rectTransform.sizeDelta.y)).WithCallback(Expanded);

    // Tween ProgressBack to its larger width.
    gtTweener.AddTween(ProgressBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(progressBackMaxWidth, ProgressBack.rectTransform.sizeDelta.y));

    // Tween ProgressBar to its larger width.
    gtTweener.AddTween(ProgressBar, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(progressBarMaxWidth, ProgressBar.rectTransform.sizeDelta.y));

    // Tween ProgressMask to the progress of the task.
    gtTweener.AddTween(ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(GetCurrentProgressBarWith(), progressBarMaskHeight));
  }

  /// <summary>
  /// Collapses the progress bar into a small rectangle,
  /// showing there is a task here to complete.
  /// </summary>
  private void Contract()
  {
    // Change state to Contracting to stop user input.
    taskState = TaskState.Contracting;

    // Text is still attached to the MainBack so we must remove it.
    SetTitleEnabled(false);

    // Tween Main back to its smaller width.
    gtTweener.AddTween(MainBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(mainBackMinWidth, MainBack.rectTransform.sizeDelta.y)).WithCallback(Contracted);

    // Tween ProgressBack to its smaller width.
    gtTweener.AddTween(ProgressBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(progressBackMinWidth, ProgressBack.rectTransform.sizeDelta.y));

    // Tween ProgressMask to its smaller width. Match ProgressBar width.
    gtTweener.AddTween(ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(progressBarMinWidth, progressBarMaskHeight));

    // Tween ProgressBar to its smaller width.
    gtTweener.AddTween(ProgressBar, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(progressBarMinWidth, ProgressBar.rectTransform.sizeDelta.y));
  }

  /// <summary>
  /// Tweens the ProgressBarMask to the current amount of progress the user has made so far.
  /// </summary>
  private void Progress()
  {
    // When the task reports it cannot progress, the state stays Expanded and nothing animates.
    if (!task.Progress())
      return;

    taskState = TaskState.Progressing;

    // Tween ProgressMask to the current amount of progress.
    gtTweener.AddTween(ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut).TweenDimensions(new Vector2(GetCurrentProgressBarWith(), progressBarMaskHeight)).WithCallback(Progressed, taskState);
  }

  /// <summary>
  /// Title is shown only after the main back finishes widening, so it never overflows a narrow
  /// background.
  /// </summary>
  private void Expanded(gtEvent e)
  {
    // Update state
    taskState = TaskState.Expanded;

    // Enabled Task Title now that it's expanded
    SetTitleEnabled(true);
  }

  private void Contracted(gtEvent e)
  {
    // Update state
    taskState = TaskState.Contracted;
  }

  private void Progressed(gtEvent e)
  {
    // Update state
    taskState = TaskState.Expanded;
    task.Progressed();
    gtGameManager.instance.MarkForSave();
  }

  /// <summary>
  /// Sets the Title text of the Task when it is Expanded.
  /// </summary>
  /// <param name="text">text that will be displayed in the middle of the Task progress bar.</param>
  /// <returns>The preferred width of the title text.</returns>
  private float SetTitle(string text)
  {
    ProgressBarText.text = text;
    return ProgressBarText.preferredWidth;
  }

  private void SetTitleEnabled(bool state)
  {
    ProgressBarText.gameObject.SetActive(state);
  }

  private float GetCurrentProgressBarWith()
  {
    if (task == null)
      Debug.LogError("task is null");

    // Mask width is the progress fraction of the full bar: 3 of 10 clicks on a 120 wide bar gives
    // 36. A zero TotalClicks divides by zero.
    return progressBarMaxWidth * ((float)task.SaveData.totalClicks / task.Definition.TotalClicks);
  }
}
