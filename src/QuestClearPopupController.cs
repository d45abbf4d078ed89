/*
 * Shows the result popup after a mini-game or quest is cleared. SetData must run first: it stores
 * the progress, picks the perfect or the normal variant, reads the reward list into per-type flags
 * and amounts, fills the reward labels and title, and picks a sprite set from the type.
 * ShowMinigameClearPopup plays a sound, stores the OK callback and runs the overridden ShowPopup,
 * which fades in the dim background and turns the popup on. OnCompleteShow then applies the sprite
 * set to the star and background images, lays the rewards out in a centred row and starts a
 * coroutine that reveals the stars one by one; isPlaying stays set until the last star appears.
 * OnClickOK hides the popup and then calls the stored callback.
 */
using UnityEngine;
using System.Collections;
using pellaNo.Manager;
using UnityEngine.UI;

public class QuestClearPopupController : PopupBase {

	[SerializeField] private Text _txtContent;

	[SerializeField] private GameObject _rewardParent;
	[SerializeField] private RewardItemController _xpRewardCtrl;
	[SerializeField] private RewardItemController _energyRewardCtrl;
	[SerializeField] private RewardItemController _coinRewardCtrl;
	[SerializeField] private RewardItemController _diamondRewardCtrl;
	[SerializeField] private GameObject contentParent;
	[SerializeField] private GameObject clearPopup;
	[SerializeField] private GameObject perfectPopup;
	public GameObject[] progressImages;

	[SerializeField] private GameObject progressBGParent;

	/// <summary>
	/// SetQuestData picks one of the first four entries by type, so the array needs at least four
	/// elements for every type to resolve.
	/// </summary>
	public MiniGameHudController.MiniGameSprites[] spriteStructs;
	private MiniGameHudController.MiniGameSprites currentSpriteSet;
	private float currentprogress;
	private float maxprogress;
	private float tempprogress;
	private string minigameType;

	private System.Action _onClickOK;

	private bool isHaveCoin;
	private int coin;

	private bool isHaveXp;
	private int xp;

	private bool isHaveEnergy;
	private int energy;

	private bool isHaveDiamond;
	private int diamond;

	private bool hiddenMyRoomHud = false;

	/// <summary>
	/// SetQuestData fills this format with the mini-game title.
	/// </summary>
	private string contentFormat = "\"{0}\" をクリアしました";
	/// <summary>
	/// Seconds waited after each star is revealed in ShowStars.
	/// </summary>
	public float progressPopDuration = 0.2f;

	public void SetData(string minigameTitle, uint span, int progress, int maxProgress, System.Collections.Generic.List<System.Collections.Generic.Dictionary<object, object>> rewards,string type)
	{
		this.currentprogress = (float)progress;
		this.maxprogress = (float)maxProgress;
		this.minigameType = type;
		//Update Contents Here
		baseObject.SetActive(false);
		alpha.SetActive(false);

		// Only exact equality picks the perfect variant; any lower progress gets the normal clear
		// popup.
		if(progress == maxProgress)
		{
			perfectPopup.SetActive(true);
		}
		else
		{
			clearPopup.SetActive(true);
		}

		// Each reward dictionary must hold "name" and "amount" keys. Unrecognised names are
		// ignored, and if a name appears twice the later amount overwrites the earlier one.
		for (int i = 0; i < rewards.Count; i++) {
			System.Collections.Generic.Dictionary<object, object> reward = rewards[i];
			if(reward["name"].ToString()=="cash")
			{
				isHaveCoin = true;
				coin = System.Convert.ToInt32(reward["amount"]);
			}

			if(reward["name"].ToString()=="xp")
			{
				isHaveXp = true;
				xp = System.Convert.ToInt32(reward["amount"]);
			}

			if(reward["name"].ToString()=="energy")
			{
				isHaveEnergy = true;
				energy = System.Convert.ToInt32(reward["amount"]);
			}

			if(reward["name"].ToString()=="diamond")
			{
				isHaveDiamond = true;
				diamond = System.Convert.ToInt32(reward["amount"]);
			}
		}
		UpdateRewardData(isHaveXp, xp, isHaveEnergy, energy, isHaveCoin, coin, isHaveDiamond, diamond );
		SetQuestData(minigameTitle,span,((float)progress/(float)maxProgress),type);
	}

	public void ShowMinigameClearPopup (System.Action onClickOK)
	{
		KwAudioManager.GetInstance().PlayAudioByName("quest_clear");
		_onClickOK = onClickOK;
		ShowPopup(0.3f, ()=>
		{
		});
	}

	public void OnCompleteShow()
	{
		contentParent.SetActive(true);
		foreach(GameObject progressImage in progressImages)
		{
			progressImage.gameObject.SetActive(true);
			// Each image is switched on just long enough to set its sprite and size, then switched
			// off again so ShowStars can reveal it.
			progressImage.GetComponentInChildren<Image>().sprite = currentSpriteSet.icon;
			progressImage.GetComponentInChildren<Image>().SetNativeSize();
			progressImage.gameObject.SetActive(false);
		}
		foreach(Image img in progressBGParent.GetComponentsInChildren<Image>())
		{
			img.sprite = currentSpriteSet.bg;
			img.SetNativeSize();
		}
		UpdateRewardLayout();
		KwGameManager.BeginCoroutine (ShowStars ());
	}

	private IEnumerator ShowStars()
	{
		// Progress is scaled to five stars and rounded down. For example, 7 of 10 gives 3.5,
		// floored to 3 stars; the Min keeps it at 5 even if progress exceeds the maximum.
		int count = Mathf.Min(Mathf.FloorToInt(currentprogress/maxprogress*5f), 5);
		for (int i = 0; i < count; i++) {
			progressImages[i].SetActive(true);
			yield return new WaitForSeconds (progressPopDuration);
		}
		// The popup counts as playing until the last star is shown, so ShowPopup ignores further
		// calls until then.
		isPlaying = false;
	}

	public override void ShowPopup (float time, System.Action onFinish)
	{
		if(isPlaying)
		{
			return;
		}

		isPlaying = true;
		
		KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
		
		// The background Image is looked up on the first show and reused afterwards.
		if(alphaBkgr == null)
		{
			alphaBkgr = alpha.GetComponent<Image>();
		}
		
		Color dimColor = alphaBkgr.color;
		dimColor.a = 0.5f;
		// Keeps the background's colour but fades its alpha to 0.5 over 0.5 seconds.
		Holoville.HOTween.HOTween.To(alphaBkgr, 0.5f, new Holoville.HOTween.TweenParms().Prop("color", dimColor).Ease(Holoville.HOTween.EaseType.Linear));
		
		alpha.SetActive(true);
		if(baseObject != null)
		{
			baseObject.SetActive(true);
		}
	}

	/// <summary>
	/// Places the shown rewards left to right in the order xp, energy, coin, diamond, with 10 units
	/// between them, then centres the row. For example, with an xp width of 80 and a coin width of
	/// 60: xp sits at 0, coin at 90, the total becomes 160, minus 5 gives 155, and the parent moves
	/// to x = -77.5.
	/// </summary>
	private void UpdateRewardLayout()
	{
		float paddingRight = 10;
		float totalwidh = 0f;

		if(isHaveXp)
		{
			_xpRewardCtrl.transform.localPosition = new Vector3(totalwidh, 0, 0);
			totalwidh += _xpRewardCtrl.GetWidhOfReward() + paddingRight;
		}

		if(isHaveEnergy)
		{
			_energyRewardCtrl.transform.localPosition = new Vector3(totalwidh, 0, 0);
			totalwidh += _energyRewardCtrl.GetWidhOfReward() + paddingRight;
		}

		if(isHaveCoin)
		{
			_coinRewardCtrl.transform.localPosition = new Vector3(totalwidh, 0, 0);
			totalwidh += _coinRewardCtrl.GetWidhOfReward() + paddingRight;
		}

		if(isHaveDiamond)
		{
			_diamondRewardCtrl.transform.localPosition = new Vector3(totalwidh, 0, 0);
			totalwidh += _diamondRewardCtrl.GetWidhOfReward() + paddingRight;
		}

		// Only half of the trailing padding is removed from the last item before centring.
		totalwidh -= paddingRight/2;

		_rewardParent.transform.localPosition = new Vector3(-totalwidh/2, _rewardParent.transform.localPosition.y, 0);
		_xpRewardCtrl.gameObject.SetActive(isHaveXp);
		_energyRewardCtrl.gameObject.SetActive(isHaveEnergy);
		_coinRewardCtrl.gameObject.SetActive(isHaveCoin);
		_diamondRewardCtrl.gameObject.SetActive(isHaveDiamond);
	}

	private void UpdateRewardData(bool isHaveXp, int xp, bool isHaveEnergy, int energy, bool isHaveCoin, int coin, bool isHaveDiamond, int diamond )
	{
		if(isHaveXp)
		{
			_xpRewardCtrl.SetInfo("+" + xp.ToString());
		}

		if(isHaveEnergy)
		{
			_energyRewardCtrl.SetInfo("+" + energy.ToString());
		}

		if(isHaveCoin)
		{
			_coinRewardCtrl.SetInfo("+" + coin.ToString());
		}

		if(isHaveDiamond)
		{
			_diamondRewardCtrl.SetInfo("+" + diamond.ToString());
		}

		// Every item is moved far along x until UpdateRewardLayout places the shown ones, because
		// their widths are only measured after the popup is shown.
		_xpRewardCtrl.gameObject.transform.localPosition = new Vector3(1000000, 0, 0);
		_energyRewardCtrl.transform.localPosition = new Vector3(1000000, 0, 0);
		_coinRewardCtrl.transform.localPosition = new Vector3(1000000, 0, 0);
		_diamondRewardCtrl.transform.localPosition = new Vector3(1000000, 0, 0);

		_xpRewardCtrl.gameObject.SetActive(isHaveXp);
		_energyRewardCtrl.gameObject.SetActive(isHaveEnergy);
		_coinRewardCtrl.gameObject.SetActive(isHaveCoin);
		_diamondRewardCtrl.gameObject.SetActive(isHaveDiamond);
	}

	public void OnClickOK()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HidePopup(0.3f, ()=>
		{
			if(_onClickOK != null)
			{
				_onClickOK();
			}
		});
	}

	private void SetQuestData(string minigameTitle, uint span, float progress,string type)
	{
		_txtContent.text = string.Format(contentFormat, minigameTitle);

		// An empty type counts as "normal". A null type would throw on Equals, and any unlisted
		// type leaves the previous sprite set in place.
		if(type.Equals(string.Empty))
			type = "normal";
		switch (type) {
		case "normal":
		case "quest":
		case "help":
			this.currentSpriteSet = spriteStructs[0];
			return;
		case "date":
			this.currentSpriteSet = spriteStructs[1];
			return;
		case "party":
			this.currentSpriteSet = spriteStructs[2];
			return;
		case "feature":
			this.currentSpriteSet = spriteStructs[3];
			return;
		}
	}

	
	/// <summary>
	/// Formats the time left until the given moment. For example, 3725 seconds left gives "1h2m5s";
	/// zero hours or zero minutes are skipped, so 3605 seconds gives "1h5s".
	/// </summary>
	private string UpdateRemainTime(uint span)
	{
		// The span is an absolute time in seconds since 1970; subtracting the current time leaves
		// the seconds remaining.
		span -= gtHelpers.SecondsSince1970(false);
		string timeRemain = string.Empty;
		uint hours = span / 3600;
		span -= hours * 3600;
		uint minutes = span / 60;
		span -= minutes * 60;
		if(hours > 0)
		{
			timeRemain += hours.ToString() + "h";
		}
		if(minutes > 0)
		{
			timeRemain += minutes.ToString() + "m";
		}
		timeRemain += span.ToString() + "s";
		return timeRemain;
	}
}
