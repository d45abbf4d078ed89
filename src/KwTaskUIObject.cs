/*
 * An expandable task bubble with a click-driven progress bar. After SetTaskReference, Initialize
 * sizes the bar from the title text and colours it by project type, while Init records the
 * collapsed widths. A click on the collapsed bubble expands the backgrounds, bar and mask by
 * tween, then shows the cost entries. Further clicks call task.Progress and tween the mask to the
 * completed fraction, and touching off contracts it again. taskState gates clicks, and the
 * Expanded, Contracted and Progressed tween callbacks set its settled values.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using pellaNo;
using pellaNo.Audio;
using pellaNo.Objects;
using pellaNo.Manager;
using pellaNo.GameSystems;
using pellaNo.UI;

[System.Serializable]
public class KwTaskUIObject : TaskUIObject
{
	public enum gtTaskType
	{
		Normal = 0,
		Event,
		Outing,
		Party
	}

	/// <summary>
	/// Only Contracted and Expanded accept clicks. The in-between states ignore input until a tween
	/// callback moves the state on.
	/// </summary>
	private enum TaskState
	{
		Contracted = 0,
		Expanding,
		Expanded,
		Contracting,
		Progressing,
	}

	private const int MinProgressBarWidth = 100;
	private const int ProgressBarTextPadding = 10;

	private const int TweenDuration = 350;
	
	public gtImage MainBack;
	public gtImage ProgressBack;
	public gtImage ProgressBar;
	public Text ProgressBarText;
	public gtUIObject ProgressBarMask;

	/// <summary>
	/// Width the main background adds beyond the progress bar. Initialize sets it to 200 for two
	/// per-click costs and to MinProgressBarWidth (100) otherwise.
	/// </summary>
	private int MainBackExtraSpacing = 200;

	[SerializeField]
	public gtTaskType TaskType;

	public Transform costObjectParent;
	public TaskCostContentController costObject;
	private List<GameObject> contents = new List<GameObject>();

	private float mainBackMaxWidth;

	private float progressBarMaxWidth;
	private float progressBackMaxWidth;

	private float mainBackMinWidth;

	private float progressBarMinWidth;
	private float progressBackMinWidth;

	private float progressBarMaskHeight;

	public bool isLeft = false;

	private TaskState taskState;

	public override void SetTaskReference(Task task)
	{
		// Initialize reads the task, so it must run after the base has stored the reference.
		base.SetTaskReference(task);

		Initialize();
	}

	public override void HideTask()
	{
		// Contracts before hiding, so the bubble is collapsed when it is shown again.
		Contract();
		this.gameObject.SetActive(false);
	}

	public override void ShowTask()
	{
		this.gameObject.SetActive(true);
	}

	public void OnTouchOff()
	{
		switch(taskState)
		{
		case TaskState.Expanded:
			Contract();
			break;
		default:
			break;
		}
	}

	public void OnClick()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("exp_pop");
		
		switch(taskState)
		{
		case TaskState.Contracted:
			Expand();
			break;
		case TaskState.Expanded:
			Progress();
			break;
		default:
			break;
		}
	}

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

		// Starts an endless ping-pong bob, 10 units upward over 0.5 seconds, in local space.
		iTween.MoveTo(this.gameObject, iTween.Hash ("islocal", true, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeOutExpo, "position", this.transform.localPosition+Vector3.up*10.0f ));
	}

	private void InitProgressStatus()
	{
		foreach(var content in contents)
		{
			GameObject.Destroy (content);
		}
		contents.Clear ();

		foreach(var cost in task.Definition.PerClickCosts)
		{
			GameObject costInstance = UnityEngine.Object.Instantiate (costObject.gameObject);
			TaskCurrency newCost = new TaskCurrency();
			// Remaining cost is the per-click amount times the clicks left. For example, 5 per
			// click with 10 total and 3 done gives 35, and the full 50 is passed alongside.
			newCost.Amount = cost.Amount * (task.Definition.TotalClicks - task.SaveData.totalClicks);
			newCost.Name = cost.Name;
			costInstance.GetComponent<TaskCostContentController> ().Initialize (newCost.Name, newCost.Amount, cost, cost.Amount * task.Definition.TotalClicks) ;
			// Kept hidden and unparented until Expanded shows each entry and moves it under
			// costObjectParent.
			costInstance.SetActive (false);
			contents.Add (costInstance);
		}
	}

	private void UpdateProgressStatus()
	{
		foreach(var content in contents)
		{
			content.GetComponent<TaskCostContentController> ().UpdateStatus (task.Definition.TotalClicks, task.SaveData.totalClicks);
		}
	}

	private void Initialize()
	{
		if (task != null && task.Definition != null) {
			if (task.Definition.PerClickCosts.Count == 2) {
				MainBackExtraSpacing = 200;
			} else {
				MainBackExtraSpacing = MinProgressBarWidth;
			}
			// Resize the text/bar based on the width of the text + padding
			float progressBarEndX = SetTitle (task.Definition.Text);
			ProgressBarText.rectTransform.sizeDelta = new Vector2 (progressBarEndX, ProgressBarText.rectTransform.sizeDelta.y);
			// For example, a preferred text width of 60 becomes 75 from SetTitle and stays 75 on
			// the text rect. The bar end is raised to 100 here, so progressBarMaxWidth becomes
			// 120.
			if (progressBarEndX < MinProgressBarWidth) {
				progressBarEndX = MinProgressBarWidth;
			}
			// Setting the color based on the category
			Image pImageProgressBar = ProgressBar.GetComponent<UnityEngine.UI.Image> ();
			string projectType = task.Definition.TaskType;
			// The active project's type overrides the task's own type; any unlisted type gets the
			// quest colour.
			if (gtProjectManager.Instance.CurrentActiveProject != null) {
				projectType = gtProjectManager.Instance.CurrentActiveProject.ProjectDefinition.Type;
			}
			switch (projectType) {
			case "quest":
			default:
				pImageProgressBar.color = (Color)new Color32 (0x46, 0xC3, 0xB9, 0xFF);//46C3B9
				break;
			case "feature":
				pImageProgressBar.color = (Color)new Color32 (0xaa, 0x6e, 0xf0, 0xFF);//AA6EF0
				break;
			case "date":
				pImageProgressBar.color = (Color)new Color32 (0x6E, 0xd2, 0x8c, 0xFF);//6ED28C
				break;
			case "party":
				pImageProgressBar.color = (Color)new Color32 (0xFF, 0x7d, 0x7d, 0xFF);//FF7D7D
				break;
			}

			progressBarMaxWidth = progressBarEndX + 20;

		}

		// The progress back keeps the margin over the bar that it had at minimum size. This runs
		// even without a task and uses whatever progressBarMaxWidth already holds.
		progressBackMaxWidth = progressBarMaxWidth + (progressBackMinWidth - progressBarMinWidth);
		
		mainBackMaxWidth = progressBarMaxWidth + MainBackExtraSpacing;
		
		SetTitleEnabled (false);
	}

	private void Expand()
	{
		taskState = TaskState.Expanding;

		InitProgressStatus();

		// The left variant pivots on the right edge so that growth extends leftward, and it slides
		// ProgressBack 75 units left per cost entry.
		if( isLeft ){
			MainBack.rectTransform.pivot = new Vector2( 1.0f, 0.5f );
			MainBack.transform.localPosition = new Vector3( 37, 0, 0 );
			ProgressBack.rectTransform.pivot = new Vector2( 1.0f, 0.5f );
			ProgressBack.transform.localPosition = new Vector3( 24, 0, 0 );
			gtTweener.AddTween(ProgressBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true ).TweenX ( -75.0f * task.Definition.PerClickCosts.Count );
		}

		// Only this tween carries a callback. All four tweens share TweenDuration, so Expanded
		// fires as the whole expansion finishes.
		gtTweener.AddTween(MainBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
		.TweenDimensions(new Vector2(mainBackMaxWidth, MainBack.rectTransform.sizeDelta.y), false)
		.WithCallback(Expanded, null);

		gtTweener.AddTween (ProgressBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
		.TweenDimensions (new Vector2 (progressBackMaxWidth, ProgressBack.rectTransform.sizeDelta.y), false);

		gtTweener.AddTween (ProgressBar, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
		.TweenDimensions (new Vector2 (progressBarMaxWidth, ProgressBar.rectTransform.sizeDelta.y), false);

		gtTweener.AddTween(ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
		.TweenDimensions(new Vector2(progressBarMaxWidth, progressBarMaskHeight), false);
	}

	private void Contract()
	{
		taskState = TaskState.Contracting;

		SetTitleEnabled (false);

		gtTweener.AddTween(MainBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
		.TweenDimensions(new Vector2(mainBackMinWidth, MainBack.rectTransform.sizeDelta.y), false)
		.WithCallback(Contracted, null);
		
		gtTweener.AddTween (ProgressBack, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
			.TweenDimensions (new Vector2 (progressBackMinWidth, ProgressBack.rectTransform.sizeDelta.y), false);
		
		gtTweener.AddTween (ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
			.TweenDimensions (new Vector2 (progressBarMinWidth, progressBarMaskHeight), false);
		
		gtTweener.AddTween (ProgressBar, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true)
			.TweenDimensions (new Vector2 (progressBarMinWidth, ProgressBar.rectTransform.sizeDelta.y), false);
		
		foreach(var content in contents)
		{
			content.gameObject.SetActive (false);
		}
	}

	private void Progress()
	{
		// A false result means no progress was made; the state stays Expanded and nothing
		// animates.
		bool flg = task.Progress ();
		if (!flg) {
			return;
		}

		taskState = TaskState.Progressing;
		
		// On the first click the mask starts from zero width, so the bar grows from empty rather
		// than from its expanded full width.
		if (task.SaveData.totalClicks == 1)
		{
			Vector2 newDimensions = ProgressBarMask.rectTransform.sizeDelta;
			newDimensions.x = 0.0f;
			ProgressBarMask.rectTransform.sizeDelta = newDimensions;
		}

		// Progressed returns the state to Expanded, notifies the task and marks the game for
		// saving once the tween ends.
		gtTweener.AddTween (ProgressBarMask, TweenDuration, gtTweener.EProgressStyle.EaseInOut, true )
		.TweenDimensions (new Vector2 (GetCurrentProgressBarWith(), progressBarMaskHeight), false)
		.WithCallback (Progressed, taskState);

		UpdateProgressStatus ();
	}


	private void Expanded(gtEvent e)
	{
		foreach(var content in contents)
		{
			content.gameObject.SetActive (true);
			content.transform.SetParent(costObjectParent);
		}

		taskState = TaskState.Expanded;
		
		SetTitleEnabled (true);
	}
	
	private void Contracted(gtEvent e)
	{
		// Restores ProgressBack's horizontal offset to match its pivot: -23 for a left pivot, +23
		// for any other pivot.
		if (ProgressBack.GetComponent<RectTransform> ().pivot.x == 0.0f) {
			ProgressBack.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-23.0f, 0);
		} else {
			ProgressBack.GetComponent<RectTransform> ().anchoredPosition = new Vector2(23.0f, 0.0f);
		}
		taskState = TaskState.Contracted;
	}
	
	private void Progressed(gtEvent e)
	{
		taskState = TaskState.Expanded;
		task.Progressed ();
		gtGameManager.instance.MarkForSave (false);
	}

	private float SetTitle(string text)
	{
		ProgressBarText.text = text;
		
		// Add some padding
		return ProgressBarText.preferredWidth + 15;
	}

	private void SetTitleEnabled(bool state)
	{
		ProgressBarText.gameObject.SetActive (state);
	}

	private float GetCurrentProgressBarWith()
	{
		if (task == null) {
			Debug.LogError("task is null");
		}
		// The fraction of clicks done scales the maximum width; for example, 3 of 10 with a
		// maximum of 120 gives 36. The float cast stops integer division from truncating the
		// fraction to 0.
		return progressBarMaxWidth * ((float)task.SaveData.totalClicks / task.Definition.TotalClicks);
	}
}
