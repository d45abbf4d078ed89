/*
 * Drives a collapsible quest goal panel. StartUp fills it from an ActiveQuest by cloning the
 * checkbox, checkmark and goal-text templates once per goal, stacks the clones vertically and
 * records the open height. The panel moves through GoalUIState Closed, Opening, Open and Closing
 * via chained tween callbacks. OpenBox grows the background and then fades the contents in;
 * CloseBox fades the contents down, then hides them and shrinks the background. SetGoalCompleted
 * stores completion per goal for the open path to apply, and ChangeOverflow switches the panel
 * between normal, a "+N" badge and hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pellaNo;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.UI;

namespace KWProject
{
	[System.Serializable]
	public class ExampleGoalUIObject : pellaNo.UI.gtUIObject
	{
		public gtUIObject uiObjectRoot;
		public gtUIObject background;

		public gtImage goalArrow;

		public gtUIText titleText;
		public gtUIText timeLeftText;

		public gtImage checkbox;
		public gtImage checkmark;
		public gtUIText goalText;

		public gtUIText overflowNumText;

		System.DateTime timeLeft;

		/// <summary>
		/// Parallel lists indexed by goal position and filled together in StartUp, so every index
		/// is valid in all four.
		/// </summary>
		List<gtImage> m_goalCheckboxes = new List<gtImage>();
		List<gtImage> m_goalCheckmarks = new List<gtImage>();
		List<gtUIText> m_goalTexts = new List<gtUIText>();
		List<bool> m_goalCompleted = new List<bool>();

		/// <summary>
		/// Open height computed in StartUp; defaultDimensions is the closed size that the
		/// background shrinks back to.
		/// </summary>
		float m_height;
		GoalUIState m_currentState;
		Vector2 defaultDimensions;

		/// <summary>
		/// Extra space added below the last goal when computing m_height.
		/// </summary>
		const float uiPadding = 24;

		/// <summary>
		/// Set when the quest has no fail time, after which RefreshTimeLeft leaves the text
		/// untouched.
		/// </summary>
		bool hiddenTimeLeftText = false;

		public ExampleGoalUIObject()
		{
			defaultDimensions = new Vector2(150, 90);
		}

		public float Height
		{
			get{
				return m_height;
			}
		}

		public GoalUIState CurrentState
		{
			get{
				return m_currentState;
			}
		}

		public void SetOverflowNum(int displayNum)
		{
			this.gameObject.SetActive(true);
			this.goalArrow.gameObject.SetActive(false);
			this.overflowNumText.gameObject.SetActive(true);
			this.overflowNumText.text.text = "+" + displayNum;
		}

		/// <summary>
		/// overflowNum of 1 shows the "+displayNum" badge, and anything larger hides the panel.
		/// Zero or less returns a badge panel to normal and opens it without repositioning; it
		/// returns early if no badge is showing.
		/// </summary>
		public void ChangeOverflow(int overflowNum, int displayNum)
		{
			if(overflowNum <= 0)
			{
				if(!this.overflowNumText.gameObject.activeSelf)
					return;

				this.gameObject.SetActive(true);
				this.goalArrow.gameObject.SetActive(true);
				this.overflowNumText.gameObject.SetActive(false);
				this.OpenBox(false);
			}
			else if(overflowNum == 1)
			{
				SetOverflowNum(displayNum);
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}

		public void RefreshTimeLeft(ActiveQuest quest)
		{
			if(hiddenTimeLeftText) return;
			timeLeftText.text.text = GetTimeLeftString(quest);
		}

		/// <summary>
		/// Caches the last formatted time, so a uint.MaxValue result from GetQuestTimeRemaining
		/// reuses the previous text; starts empty.
		/// </summary>
		string lastTimeLeftStr = string.Empty;
		public string GetTimeLeftString(ActiveQuest quest)
		{
			uint secondsLeft = gtSingleton<QuestDataManager>.Instance.GetQuestTimeRemaining(quest);

			if (secondsLeft == uint.MaxValue)
			{
				return lastTimeLeftStr;
			}

			// Example: 3725 seconds gives minutes 62 and seconds 5, then hours 1 and minutes 2,
			// formatted zero-padded as 01:02:05 after a label prefix.
			uint hours = 0;
			uint minutes = secondsLeft/60U;
			uint seconds = secondsLeft%60U;

			if (minutes >= 60U)
			{
				hours = minutes/60U;
				minutes = minutes%60U;
			}

			lastTimeLeftStr = string.Format("残り時間：{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

			return lastTimeLeftStr;
		}

		public void StartUp(ActiveQuest quest, int overflowNum)
		{
			// The templates are started before use and the title is filled in; a failTime of 0
			// blanks the time text and marks it hidden.
			this.uiObjectRoot.Start();
			this.goalArrow.Start();
			this.titleText.Start();
			this.titleText.text.text = quest.linkedQuest.localizedName;
			this.timeLeftText.Start();
			if (quest.linkedQuest.failTime == 0)
			{
				this.timeLeftText.text.text = string.Empty;
				hiddenTimeLeftText = true;
			}
			else
			{
				this.timeLeftText.text.text = GetTimeLeftString(quest);
			}
			this.overflowNumText.Start();

			for(int i=0;i < quest.activeGoals.Count;++i)
			{
				// Each goal gets clones of the three templates, parented to background without
				// keeping world position, plus a false completion flag.
				GameObject newCheckBox = UnityEngine.Object.Instantiate(this.checkbox.gameObject);
				newCheckBox.transform.SetParent(this.background.transform, false);
				gtImage checkBoxImage = newCheckBox.GetComponent<gtImage>();
				checkBoxImage.Start();
				m_goalCheckboxes.Add(checkBoxImage);

				GameObject newCheckMark = UnityEngine.Object.Instantiate(this.checkmark.gameObject);
				newCheckMark.transform.SetParent(this.background.transform, false);
				gtImage checkMarkImage = newCheckMark.GetComponent<gtImage>();
				checkMarkImage.Start();
				m_goalCheckmarks.Add(checkMarkImage);

				GameObject newGoalText = UnityEngine.Object.Instantiate(this.goalText.gameObject);
				newGoalText.transform.SetParent(this.background.transform, false);
				gtUIText goalTextUI = newGoalText.GetComponent<gtUIText>();
				goalTextUI.Start();
				goalTextUI.text.text = quest.activeGoals[i].linkedGoal.localizedName;
				m_goalTexts.Add(goalTextUI);
				m_goalCompleted.Add(false);
			}
			// Layout walks downward from -62, or from -85 when the time text shows. For one goal
			// whose text preferredHeight is 50: text at -85, checkbox and checkmark at -107.79,
			// end at -142.79, so m_height is 142.79 + 24 = 166.79.
			float currentHeight = -62f;
			if(!hiddenTimeLeftText)
				currentHeight -= 23;

			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				m_goalTexts[i].transform.localPosition  = new Vector2(66.57f, currentHeight);
				currentHeight -= (m_goalTexts[i].text.preferredHeight*0.4f) + 2.79f;

				m_goalCheckboxes[i].transform.localPosition = new Vector2(45, currentHeight);
				m_goalCheckmarks[i].transform.localPosition = new Vector2(45, currentHeight);
				currentHeight -= (m_goalTexts[i].text.preferredHeight*0.4f) + 15f;

				// All goal items start hidden; OpenBoxFinished shows them.
				m_goalTexts[i].gameObject.SetActive(false);
				m_goalCheckboxes[i].gameObject.SetActive(false);
				m_goalCheckmarks[i].gameObject.SetActive(false);
			}

			m_height = -currentHeight + uiPadding;
			// With no overflow, OnTouchDown runs 0.1 s later through Invoke and raises a
			// touch-down event from this object.
			if(overflowNum <= 0)
				this.Invoke("OnTouchDown", 0.1f);
		}

		public void Destroy()
		{
			// Sets the state to End, which neither OpenBox nor CloseBox accepts, and destroys the
			// cloned goal objects.
			this.m_currentState = GoalUIState.End;
			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				UnityEngine.Object.Destroy(m_goalCheckboxes[i].gameObject);
			}
			for(int i=0;i<m_goalCheckmarks.Count;++i)
			{
				UnityEngine.Object.Destroy(m_goalCheckmarks[i].gameObject);
			}
			for(int i=0;i<m_goalTexts.Count;++i)
			{
				UnityEngine.Object.Destroy(m_goalTexts[i].gameObject);
			}
		}

		public void OnTouchDown()
		{
			gtTouchEvent touchEvent = new gtTouchEvent(ETouchEvent_Type.Down,
	                                       Vector3.zero,
	                                       gameObject);
			Raise(touchEvent);
		}

		/// <summary>
		/// Out-of-range indices are ignored. The flag is always stored, but the checkmark is
		/// toggled at once only while Open; otherwise OpenBoxFinished shows it on the next open.
		/// </summary>
		public void SetGoalCompleted(int index, bool complete = true)
		{
			if(index < 0 || index >= m_goalCompleted.Count)
			{
				return;
			}
			
			m_goalCompleted[index] = complete;
			if(this.m_currentState == GoalUIState.Open)
			{
				m_goalCheckmarks[index].gameObject.SetActive(complete);
			}
		}

		IEnumerator OpenBoxAnimation()
		{
			// Waits until the end of the frame before reading goal text widths. It then tweens
			// background to the widest text plus 118 by m_height, and calls OpenBoxFinished when
			// the tween ends.
			yield return new WaitForEndOfFrame();

			float maxWidth = 0;

			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				if(maxWidth < m_goalTexts[i].rectTransform.sizeDelta.x)
					maxWidth = m_goalTexts[i].rectTransform.sizeDelta.x;
			}

			gtTweener.AddTween(background, 400.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenDimensions(new Vector2(maxWidth + 118f, m_height) , true)
				.WithCallback(this.OpenBoxFinished);
		}

		public void OpenBox(bool refresh = true)
		{
			// Only a Closed panel opens, so repeated calls while opening or open do nothing.
			if(m_currentState != GoalUIState.Closed)
			{
				return;
			}

			// set arrow facing up
			goalArrow.transform.localScale = new Vector3(1f, -1, 1.0f);
			m_currentState = GoalUIState.Opening;
			// StartCoroutine cannot run on an object that is inactive in the hierarchy, so the
			// parent is activated first.
			if(!gameObject.activeInHierarchy)
				this.gameObject.transform.parent.gameObject.SetActive(true);
			
			StartCoroutine(OpenBoxAnimation());
			
			// ChangeOverflow passes refresh as false to skip AllInfoUIManager.RefreshPosition.
			if(refresh)
				AllInfoUIManager.RefreshPosition();
		}

		public void OpenBoxFinished(gtTweenEvent pEvent)
		{
			// Shows every item and fades it to full alpha, with checkmarks shown only for
			// completed goals; only the title fade carries the callback that sets Open.
			titleText.gameObject.SetActive(true);
			timeLeftText.gameObject.SetActive(true);

			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				m_goalCheckboxes[i].gameObject.SetActive(true);
				if(m_goalCompleted[i])
				{
					m_goalCheckmarks[i].gameObject.SetActive(true);
				}
				m_goalTexts[i].gameObject.SetActive(true);

				gtTweener.AddTween(m_goalCheckboxes[i], 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut, true)
		        .TweenAlpha(1.0f);
				gtTweener.AddTween(m_goalCheckmarks[i], 350.0f, 
			         gtTweener.EProgressStyle.EaseInOut, true)
			        .TweenAlpha(1.0f);
		        gtTweener.AddTween(m_goalTexts[i], 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(1.0f);
			}
			
			gtTweener.AddTween(titleText, 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(1.0f).WithCallback(this.OpenBoxFadeFinished);

			gtTweener.AddTween(timeLeftText, 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(1.0f);
		}

		public void OpenBoxFadeFinished(gtTweenEvent pEvent)
		{
			m_currentState = GoalUIState.Open;
		}

		public void CloseBox(bool refresh = true)
		{
			// Only an Open panel closes; the arrow's y scale returns to positive.
			if(m_currentState != GoalUIState.Open)
			{
				return;
			}

			goalArrow.transform.localScale = new Vector3(1f, 1.0f, 1.0f);
			m_currentState = GoalUIState.Closing;	
				
			// Contents fade to 0.3 rather than vanishing; the title fade's callback then hides
			// them and shrinks the background.
			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				gtTweener.AddTween(m_goalCheckboxes[i], 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut, true)
		        .TweenAlpha(0.3f);
				if(m_goalCompleted[i])
				{
					gtTweener.AddTween(m_goalCheckmarks[i], 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut, true)
		        .TweenAlpha(0.3f);
				}
		        gtTweener.AddTween(m_goalTexts[i], 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(0.3f);
			}
			
			gtTweener.AddTween(titleText, 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(0.3f).WithCallback(this.CloseBoxFadeFinished);

			gtTweener.AddTween(timeLeftText, 350.0f, 
		                gtTweener.EProgressStyle.EaseInOut , true)
		        .TweenAlpha(0.3f);

			if(refresh)
				AllInfoUIManager.RefreshPosition();
		}

		public void CloseBoxFadeFinished(gtTweenEvent pEvent)
		{
			titleText.gameObject.SetActive(false);
			timeLeftText.gameObject.SetActive(false);

			for(int i=0;i<m_goalCheckboxes.Count;++i)
			{
				m_goalCheckboxes[i].gameObject.SetActive(false);
				m_goalCheckmarks[i].gameObject.SetActive(false);
				m_goalTexts[i].gameObject.SetActive(false);
			}

			// The background tweens back to defaultDimensions (150 by 90), and the state becomes
			// Closed only when this tween finishes, so OpenBox is ignored until then.
			gtTweener.AddTween(background, 500.0f, 
		                gtTweener.EProgressStyle.EaseInOut, true)
		        .TweenDimensions( defaultDimensions , true)
				.WithCallback( this.CloseBoxFinished);
		}

		public void CloseBoxFinished(gtTweenEvent pEvent)
		{
			m_currentState = GoalUIState.Closed;
		}

		// Return ui height depending on state
		public float GetUiHeight()
		{
			// Opening already reports the open height and Closing reports the default height,
			// matching the state set just before OpenBox and CloseBox call RefreshPosition.
			if(this.m_currentState == GoalUIState.Open || this.m_currentState == GoalUIState.Opening)
			{
				return m_height;
			}

			return defaultDimensions.y;
		}
	}
}
