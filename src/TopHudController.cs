/*
 * Keeps the top HUD in step with the player's stats. InitData must run first: it loads the level
 * data and shows the starting values, and Update does nothing until it has set gameManager. Each
 * frame, Update animates the XP bar (including level-ups), the vitality bar, and running counts of
 * coins and diamonds towards the player's values. Vitality regenerates one point per 300-second
 * countdown, and the countdown is saved on pause or quit and credited on resume. The notification
 * badge adds the news count to the gift count through two chained server calls.
 */
using UnityEngine;
using System;
using pellaNo.UI;

public class TopHudController : HudControllerBase, NoticeListenerInterface {
	/// <summary>
	/// UpdateCoin clamps the player's coins to this value every frame.
	/// </summary>
	const int MAX_COIN = 999999999;
	/// <summary>
	/// Seconds per vitality point, used by both the live countdown and the offline catch-up.
	/// </summary>
	const int TIME_RECOVER_STAMINA = 300;
	public gtUIText xpText;
	public gtUIText energyText;
	public gtUIText cashText;
	public gtUIText starsText;

	[SerializeField] private SlideBarController _progressXpCtrl;
	[SerializeField] private SlideBarController _progressEnergyCtrl;

	[SerializeField] private GameObject expIcon;
	[SerializeField] private GameObject energyIcon;
	[SerializeField] private GameObject coinIcon;
	[SerializeField] private GameObject starIcon;
	
	private int currentXp;
	private int currentVitality;
	private int currentCoin;
	private int currentDiamond;
	private KwLevelData currentLevel;
	private KwLevelData nextLevel;
	
	private bool isRunningXp;
	private bool isRunningVitality;
	
	private KwGameManager gameManager;
	
	[HideInInspector] public OptionDialogController optionDialog;
	private LevelUpPopupController levelUpPopup;

	[SerializeField] private NoticeNumberUIControoler noticeNumberUI;

	[SerializeField] private GameObject optionPopupParent;
	[SerializeField] private GameObject optionPopupPrefab;
	[SerializeField] private GameObject levelPopupPrefab;
	[SerializeField] private GameObject buyDiamondButton;
	[SerializeField] private GameObject addEnergyButton;
	[SerializeField] private GameObject addCoinButton;
	[SerializeField] private GameObject staminaRecoverObject;
	[SerializeField] private UnityEngine.UI.Text _txtRecoverTime;
	
	private int timeRemain;
	private float timeCount;
	public int numNews;
	public int numGift;
	private int totalNotification;
	private bool isMaxLevel;
	
	public bool IsShowLevelPopup;

	/// <summary>
	/// A value of -1 means no count is running. Otherwise it holds the displayed value when the
	/// count began, so each frame's step is sized from the starting gap rather than the remaining
	/// one.
	/// </summary>
	private float cointDelta = -1f;
	private float diamondDelta = -1f;

	public void Start()
	{
		base.Start();
		GiftDataManager.Instance.AddListener(this);
		UpdateNotice();
		this.timeRemain = TIME_RECOVER_STAMINA;
		this.timeCount = 0;
		// The shop buttons are hidden according to the close-status payment and spending flags.
		buyDiamondButton.SetActive(!KwGameManager.closeStatus.stop_payment);
		addEnergyButton.SetActive(!KwGameManager.closeStatus.stop_spending);
		addCoinButton.SetActive(!KwGameManager.closeStatus.stop_spending);
	}
	
	/// <summary>
	/// For example, with a current level threshold of 100, a next threshold of 250 and 160 XP, the
	/// bar shows 60 of 150. At max level the bar is set to XP of XP, which shows it full.
	/// </summary>
	public void InitData()
	{
		gameManager = KwGameManager.Instance;
		
		currentLevel = KwMasterData.GetLevelDataByLevelId(gameManager.PlayerInfo.Level);
		nextLevel = KwMasterData.GetLevelDataByLevelId(gameManager.PlayerInfo.Level + 1);
		isMaxLevel = (nextLevel == null);
		
		currentXp = gameManager.PlayerInfo.XP;
		currentVitality = gameManager.PlayerInfo.Vitality;
		currentCoin = gameManager.PlayerInfo.Coin;
		currentDiamond = gameManager.PlayerInfo.Diamond;

		xpText.Start();
		energyText.Start();
		cashText.Start();
		starsText.Start();

		xpText.text.text = "Level" + gameManager.PlayerInfo.Level;
		energyText.text.text = currentVitality + " / " + currentLevel.Vitality;
		cashText.text.text = currentCoin.ToString();
		starsText.text.text = currentDiamond.ToString();
		
		_progressEnergyCtrl.SetValue(gameManager.PlayerInfo.Vitality, currentLevel.Vitality);

		if(isMaxLevel)
		{
			_progressXpCtrl.SetValue(gameManager.PlayerInfo.XP, gameManager.PlayerInfo.XP);
		}
		else
		{
			_progressXpCtrl.SetValue(gameManager.PlayerInfo.XP - currentLevel.Xp, nextLevel.Xp - currentLevel.Xp);
		}

		CheckStaminaRecover();
	}

	public void Update()
	{
		if(this.gameManager == null)
		{
			return;
		}

		UpdateXP();
		UpdateVitality();
		UpdateCoin();
		UpdateDiamond();
	}

	//ui calculate XP
	private void UpdateXP()
	{
		// While a level-up fill is animating, no new XP animation starts.
		if(isRunningXp) return;
		
		if(isMaxLevel)
		{
			_progressXpCtrl.SetValue(gameManager.PlayerInfo.XP, gameManager.PlayerInfo.XP);
			return;
		}
		
		if(currentXp != gameManager.PlayerInfo.XP)
		{
			// Once XP reaches the next threshold, the bar first fills to full. The callback then
			// raises the level, updates the energy maximum and opens the level-up popup before
			// reloading the level data, so the popup receives the level just left and the one just
			// reached.
			if(gameManager.PlayerInfo.XP >= nextLevel.Xp)
			{
				currentXp = nextLevel.Xp;
				isRunningXp = true;
				_progressXpCtrl.UpdateValue(currentXp, true, () => {
					isRunningXp = false;
					int lastLevel = gameManager.PlayerInfo.Level;
					isMaxLevel = (nextLevel == null);
				
					if (currentLevel == null) {
						// set lai UI cho xp
						_progressXpCtrl.SetValue(gameManager.PlayerInfo.XP, gameManager.PlayerInfo.XP);
					} else {
						gameManager.PlayerInfo.Level++;
						xpText.text.text = "Level" + gameManager.PlayerInfo.Level;
						// Setting -1 makes the next frame see a difference from PlayerInfo.XP, so
						// the leftover XP is animated within the new level; if XP is still over
						// the new threshold, another level-up follows.
						currentXp = -1;
						_progressEnergyCtrl.SetMaxValue(nextLevel.Vitality);
						// update vitality UI
						energyText.text.text = currentVitality + " / " + nextLevel.Vitality;
						this.OnShowLevelUp(lastLevel, nextLevel, currentLevel, isMaxLevel);
				
						// get new level data
						currentLevel = KwMasterData.GetLevelDataByLevelId(gameManager.PlayerInfo.Level);
						nextLevel = KwMasterData.GetLevelDataByLevelId(gameManager.PlayerInfo.Level + 1);
						if(nextLevel == null)
						{
							isMaxLevel = true;
						}
						else
						{
							_progressXpCtrl.SetMaxValue(nextLevel.Xp - currentLevel.Xp);
						}
					}
				}, null, 0.1f);
			}
			else
			{
				currentXp = gameManager.PlayerInfo.XP;
				// Below the threshold, the bar value is XP counted from the current level's
				// threshold.
				_progressXpCtrl.UpdateValue(currentXp - currentLevel.Xp, true, null, null, 0.1f);
				xpText.text.text = "Level" + gameManager.PlayerInfo.Level;
			}
		}
	}
	
	// UI calculate Vitality
	private void UpdateVitality()
	{
		if(isRunningVitality) return;

		// RecoverVitality can raise PlayerInfo.Vitality first, so a regenerated point is animated
		// in the same frame.
		RecoverVitality();

		if(currentVitality != gameManager.PlayerInfo.Vitality)
		{
			currentVitality = gameManager.PlayerInfo.Vitality;
			isRunningVitality = true;
			// The per-step callback writes the animated value into the label, and the finish
			// callback clears the running flag and writes the final value.
			_progressEnergyCtrl.UpdateValue(currentVitality, true, () => {
				isRunningVitality = false;
				energyText.text.text = currentVitality + " / " + currentLevel.Vitality;
			}, (float shownVitality) => {
				energyText.text.text = ((int)shownVitality) + " / " + currentLevel.Vitality;
			}, 0.1f);
			
		}
	}

	// UI calculate Coins
	private void UpdateCoin()
	{
		if(gameManager.PlayerInfo.Coin > MAX_COIN)
		{
			gameManager.PlayerInfo.Coin = MAX_COIN;
		}
		if(currentCoin != gameManager.PlayerInfo.Coin)
		{	
			if(this.cointDelta <= -1.0f)
			{
				this.cointDelta = this.currentCoin;
			}

			int delta = (this.cointDelta > gameManager.PlayerInfo.Coin) ? -1 : 1;

			// The step is twice the starting gap per second, so a count takes about half a second.
			// For example, a gap of 1000 at 60 fps gives int(0.0167 × 1000 × 2) = 33 per frame;
			// the step is never below 1.
			int increment = (int)(Time.deltaTime * Mathf.Abs(this.cointDelta - gameManager.PlayerInfo.Coin) * 2f);

			if(increment <= 0) increment = 1;

			this.currentCoin += delta * increment;

			// If the step overshoots the target, the count snaps to it and the delta marker
			// resets, which ends the count.
			if(delta == 1 && this.currentCoin > gameManager.PlayerInfo.Coin || delta == -1 && this.currentCoin < gameManager.PlayerInfo.Coin) 
			{
				this.currentCoin = gameManager.PlayerInfo.Coin;
				this.cointDelta = -1f;
			}
			cashText.text.text = currentCoin.ToString();
		}
	}

	//UI calculate Diamond
	private void UpdateDiamond()
	{
		// Works like UpdateCoin, without a cap.
		if(currentDiamond != gameManager.PlayerInfo.Diamond)
		{
			if(this.diamondDelta == -1.0f)
			{
				this.diamondDelta = this.currentDiamond;
			}
			int delta = (this.diamondDelta > gameManager.PlayerInfo.Diamond) ? -1 : 1;

			int increment = (int)(Time.deltaTime * Mathf.Abs(this.diamondDelta - gameManager.PlayerInfo.Diamond) * 2f);
			
			if(increment <= 0) increment = 1;

			this.currentDiamond += delta * increment;

			if(delta == 1 && this.currentDiamond > gameManager.PlayerInfo.Diamond || delta == -1 && this.currentDiamond < gameManager.PlayerInfo.Diamond) 
			{
				this.currentDiamond = gameManager.PlayerInfo.Diamond;
				this.diamondDelta = -1f;
			}
			starsText.text.text = currentDiamond.ToString();
		}
	}

	/// <summary>
	/// Below max vitality, the countdown is shown and ticks until it reaches 0. Then one point is
	/// added, the timer resets to 300, the countdown hides if vitality is now full, and the action
	/// service is notified. At max vitality, the timer is held at 300 and hidden.
	/// </summary>
	private void RecoverVitality()
	{	
		if(gameManager.PlayerInfo.Vitality < currentLevel.Vitality)
		{
			if(!this.staminaRecoverObject.activeInHierarchy)
			{
				this.staminaRecoverObject.SetActive(true);
			}
			if(this.timeRemain > 0)
			{
				this.CountTime();
				return;
			}
			gameManager.PlayerInfo.Vitality++;
			this.timeRemain = TIME_RECOVER_STAMINA;
			this.timeCount = 0;
			this._txtRecoverTime.text = gtHelpers.GetNormalTimeFormat(this.timeRemain);
			if(gameManager.PlayerInfo.Vitality >= currentLevel.Vitality
				&& this.staminaRecoverObject.activeInHierarchy)
			{
				this.staminaRecoverObject.SetActive(false);
			}
			KwActionService.GetInstance().PostAction(false);
		}
		else
		{
			this.timeRemain = TIME_RECOVER_STAMINA;
			this.timeCount = 0;
			this._txtRecoverTime.text = gtHelpers.GetNormalTimeFormat(this.timeRemain);
			if(this.staminaRecoverObject.activeInHierarchy)
			{
				this.staminaRecoverObject.SetActive(false);
			}
		}
	}

	private void CountTime()
	{
		// Each whole second removes one from timeRemain. The remainder is dropped when timeCount
		// resets, and the value never goes below 0.
		this.timeCount += Time.deltaTime;
		if(this.timeCount >= 1)
		{
			this.timeRemain--;
			this.timeCount = 0;
			if(this.timeRemain <= 0)
			{
				this.timeRemain = 0;
			}
		}
		this._txtRecoverTime.text = gtHelpers.GetNormalTimeFormat(this.timeRemain);
	}

	/// <summary>
	/// Unknown types fall back to the coin icon; "diamond" maps to the star icon.
	/// </summary>
	public Vector3 GetIconPosition(string type)
	{
		switch(type)
		{
			case "cash":
			return coinIcon.transform.position;
			case "energy":
			return energyIcon.transform.position;
			case "xp":
			return expIcon.transform.position;
			case "diamond":
			return starIcon.transform.position;
		}
		return coinIcon.transform.position;
	}

	public Transform GetIconParentTransform(string type)
	{
		switch(type)
		{
			case "cash":
			return coinIcon.transform.parent;
			case "energy":
			return energyIcon.transform.parent;
			case "xp":
			return expIcon.transform.parent;
			case "diamond":
			return starIcon.transform.parent;
		}
		return coinIcon.transform.parent;
	}
	
	/// <summary>
	/// Unknown types pop no icon.
	/// </summary>
	public void PopStatusIcon(string type) {
		switch(type)
		{
			case "cash":
			IconPopTween(coinIcon);
			break;
			case "energy":
			IconPopTween(energyIcon);
			break;
			case "xp":
			IconPopTween(expIcon);
			break;
			case "diamond":
			IconPopTween(starIcon);
			break;
		}
	}
	
	private void IconPopTween(GameObject icon) {
		// Stops the named tweens on this HUD object, not on icon, before starting the scale-up and
		// the overlapping shrink back to normal size.
		iTween.StopByName(gameObject, "pop");
		iTween.StopByName(gameObject, "shrink");
		iTween.ScaleTo(icon, iTween.Hash("name", "pop", "islocal", true, "time", 0.2f, "scale", Vector3.one * 1.3f));
		iTween.ScaleTo(icon, iTween.Hash("name", "shrink", "delay", 0.1f, "islocal", true, "time", 0.2f, "scale", Vector3.one));
	}

	//option dialog
	public OptionDialogController CreateOptionObject()
	{
		// Created on first use and hidden at once with zero time; later calls return the same
		// instance.
		if(optionDialog == null)
		{
			// create option obj
			GameObject optionObj = HudController.GetInstance().CreateObject(optionPopupPrefab, HudController.GetInstance().dialogParent, Vector3.zero);
			optionDialog = optionObj.GetComponent<OptionDialogController>();
			optionDialog.HidePopup(0.0f, null);
		}
		return optionDialog;
	}
	
	public void OnClickPopOptionDialog()
	{
		// Shares the lazily created instance with CreateOptionObject, but shows the menu instead
		// of hiding it.
		if(optionDialog == null)
		{
			// create option obj
			GameObject optionObj = HudController.GetInstance().CreateObject(optionPopupPrefab, HudController.GetInstance().dialogParent, Vector3.zero);
			optionDialog = optionObj.GetComponent<OptionDialogController>();
		}
		optionDialog.ShowMenu();
	}
	
	private void OnShowLevelUp(int currentLevel, KwLevelData nextLevelData, KwLevelData lastLevelData, bool isMax)
	{
		// The flag stays true until the popup's close callback runs.
		IsShowLevelPopup = true;
		// show level up
		if (levelUpPopup == null) {
			GameObject popupObj = HudController.GetInstance().CreateObject(levelPopupPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			levelUpPopup = popupObj.GetComponentInChildren<LevelUpPopupController>();
		}
		
		levelUpPopup.SetData(currentLevel, nextLevelData, lastLevelData, isMax, () => {
			// The close callback destroys the popup and clears the reference, so the next level-up
			// creates a fresh one; it then checks system notifications for the current level.
			UnityEngine.Object.Destroy(levelUpPopup.gameObject);
			levelUpPopup = null;
			IsShowLevelPopup = false;
			HudController.GetInstance().CheckSystemNotification(KwGameManager.GetInstance().PlayerInfo.Level);
		});
	}
	
	public void UpdateNotice()
	{
		// News is fetched first and gifts afterwards. The badge and option dialog update only
		// after both succeed, because the error callbacks are empty.
		totalNotification = 0;

		UpdateNewsNotif(() => {
			UpdateGiftNotif(() => {
				noticeNumberUI.SetNumber(totalNotification);
				if(optionDialog != null)
				{
					optionDialog.UpdateNotice();
				}
			});
		});
	}
	
	private void UpdateNewsNotif(Action onFinish)
	{
		// The stored count, with negatives read as 0, plus the server's count of news after the
		// stored last id.
		numNews = PlayerPrefs.GetInt("NewsNotificationNum", 0);
		if(numNews < 0) numNews = 0;
		int currentId = PlayerPrefs.GetInt("NewsLastId", 0);
		KwSystemManager.Instance.GetNewsNotification(currentId, (int serverCount) => {
			numNews += serverCount;
			totalNotification += numNews;
			onFinish();
		}, (KwServerResponse err) => {
		}, (Exception e) => {
		});
	}
	
	private void UpdateGiftNotif(Action onFinish)
	{
		KwSystemManager.Instance.GetTotalGift((int totalGift) => {
			// Writes the gift count through the HudController's top HUD reference rather than
			// through this instance.
			HudController.GetInstance().topHudController.numGift = totalGift;
			totalNotification += totalGift;
			onFinish();
		}, (KwServerResponse err) => {
		}, (Exception e) => {
		});
	}

	/// <summary>
	/// The time argument is ignored; the HUD is shown or hidden instantly.
	/// </summary>
	public override void StartShowAnimation(float time = 0.5f)
	{
		gameObject.SetActive(true);
	}
	
	public override void StartHideAnimation(float time = 0.5f)
	{
		gameObject.SetActive(false);
	}

	public void OnApplicationQuit()
	{
		// The server time and remaining countdown are saved only while vitality is below max, so
		// CheckStaminaRecover only finds the keys when regeneration was running.
		if(gameManager.PlayerInfo.Vitality < currentLevel.Vitality)
		{
			PlayerPrefs.SetInt("StaminaRecoverTime", (int)KwServerRequest.GetServerTimeStamp() );
			PlayerPrefs.SetInt("StaminaRecoverTime_Counting", this.timeRemain);
			PlayerPrefs.Save();
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(gameManager.PlayerInfo.Vitality < currentLevel.Vitality)
			{
				PlayerPrefs.SetInt("StaminaRecoverTime", (int)KwServerRequest.GetServerTimeStamp() );
				PlayerPrefs.SetInt("StaminaRecoverTime_Counting", this.timeRemain);
				PlayerPrefs.Save();
			}
		}else
		{
			CheckStaminaRecover();
		}
	}

	/// <summary>
	/// Credits regeneration for time spent away. For example, with 3 points missing (900 s to
	/// full), 700 s away gives 2 points and 100 s left over, and a saved countdown of 250 becomes
	/// 150. A result below zero makes RecoverVitality grant the next point on its next call. Needs
	/// currentLevel loaded, which InitData does before calling it.
	/// </summary>
	private void CheckStaminaRecover()
	{
		if(PlayerPrefs.HasKey("StaminaRecoverTime"))
		{
			int lastTime = PlayerPrefs.GetInt("StaminaRecoverTime");
			int currentTime = (int)KwServerRequest.GetServerTimeStamp();
			int deltaTime = currentTime - lastTime;
			this.timeRemain = PlayerPrefs.GetInt("StaminaRecoverTime_Counting");
			int recoverVitality = 0;
			if(gameManager.PlayerInfo.Vitality < currentLevel.Vitality)
			{
				int missingVitality = currentLevel.Vitality - gameManager.PlayerInfo.Vitality;
				int totalTimeFull = missingVitality * TIME_RECOVER_STAMINA;
				if(deltaTime >= totalTimeFull)
				{
					gameManager.PlayerInfo.Vitality = currentLevel.Vitality;
				}else
				{
					recoverVitality = deltaTime/TIME_RECOVER_STAMINA; //300 time recover
					gameManager.PlayerInfo.Vitality += recoverVitality;
					this.timeRemain = this.timeRemain - (deltaTime - recoverVitality * TIME_RECOVER_STAMINA);
				}
			}
			// The keys are deleted so the same absence is not credited twice.
			PlayerPrefs.DeleteKey("StaminaRecoverTime");
			PlayerPrefs.DeleteKey("StaminaRecoverTime_Counting");
		}
	}
}
