/*
 * Tracks the player's fan count and shows it as a star rank with a progress bar. Once
 * CheckTutorial sets isReadyUpdateFan, Update polls PlayerInfo.TotalFan each frame, clamps it to
 * 0..limitFan and, on a change, UpdateFan animates and saves the count while UpdateStarRank
 * recomputes the rank. The highest rank reached is kept in PlayerPrefs and the shown star never
 * drops below it. A rank-up plays the star animation, then the rank-up popup and, after its OK,
 * the share popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class RankingController : MonoBehaviour
{
	public static RankingController Instance { get; set; }

	public const string USER_TOTAL_FAN = "user_fans";

	public const string CURRENT_HIGHEST_RANK = "user_highest_rank";

	/// <summary>
	/// Overwritten in Awake with one less than rank 5's MaxFan.
	/// </summary>
	public int limitFan = 999999999;

	/// <summary>
	/// Highest rank value reached, loaded from and saved to PlayerPrefs; it only increases.
	/// </summary>
	private int highestRank;

	public StarAnimationController starAnimeCtrl;

	public RankAnimationController rankAnimeCtrl;

	public FanAnimationController fanAnimeCtrl;

	[SerializeField]
	private GameObject baseObject;

	[SerializeField]
	private Text txtRank;

	[SerializeField]
	private Text txtCurrentFan;

	private List<KwRankingData> lstRankData;

	private RankingLevelType currentStarRankType;

	public int iCurrentFan;

	/// <summary>
	/// Scene position of the panel captured in Awake, used as its hidden position.
	/// </summary>
	private Vector3 hidePos;

	public bool isReadyUpdateFan;

	private RankUpPopupController rankUpPopupCtrl;

	[SerializeField]
	private GameObject rankUpPopupPrefab;

	private RankUpSNSPopupController rankupSNSCtrl;

	[SerializeField]
	private GameObject rankupSNSPrefab;

	public bool IsShowRankPopup;

	private string twitterSNSShareMsg = "【MIRAMIRA】でファンが{0}人を越えたよ☆\nおしゃれなファッションを楽しみながら、人気者になろう！";
	
	private void Awake()
	{
		IsShowRankPopup = false;

		isReadyUpdateFan = false;

		Instance = this;

		hidePos = baseObject.transform.localPosition;

        // E.g. if rank 5's MaxFan is 1000000, counts are capped at 999999.
        limitFan = KwMasterData.GetRankByRankId(5).MaxFan - 1;

		highestRank = PlayerPrefs.GetInt(CURRENT_HIGHEST_RANK, 0);
    }

	public void CheckTutorial()
	{
		// Until the ranking panel has been shown once, the flag is zero and the panel stays at its
		// hidden position.
		if (pellaNo.gtVariableTable.GetValue("show_ranking_first_time") == 0)
		{
			baseObject.transform.localPosition = hidePos;
		}
		else
		{
			baseObject.transform.localPosition = Vector3.zero;
		}

		InitRankInfo(KwGameManager.Instance.PlayerInfo.TotalFan);

		isReadyUpdateFan = true;
	}

	private void Update()
    {
		if (!isReadyUpdateFan) return;

		// An over-limit count is written back and the frame ends; the next frame sees the clamped
		// value and updates. A negative count is clamped and handled in the same frame.
		if(KwGameManager.Instance.PlayerInfo.TotalFan > limitFan)
		{
			KwGameManager.Instance.PlayerInfo.TotalFan = limitFan;
			return;
        }
		else if(KwGameManager.Instance.PlayerInfo.TotalFan < 0)
		{
            KwGameManager.Instance.PlayerInfo.TotalFan = 0;

        }

		if (iCurrentFan != KwGameManager.Instance.PlayerInfo.TotalFan)
		{
			UpdateFan(KwGameManager.Instance.PlayerInfo.TotalFan);
		}
	}

	/// <summary>
	/// Sets the display without animation. Progress is the share of the current rank's MaxFan, e.g.
	/// 300 fans with MaxFan 1000 gives 0.3; RankNone shows a full bar.
	/// </summary>
	public void InitRankInfo(int fan)
	{
		iCurrentFan = fan;

		KwRankingData rankIndexData = KwMasterData.GetRankDataByFan(fan);

		currentStarRankType = (RankingLevelType)rankIndexData.RankId;

		float progess = 1.0f;

		if (currentStarRankType != RankingLevelType.RankNone)
		{
			progess = (float)fan / (float)rankIndexData.MaxFan;
		}

		// May replace the star type with the stored highest rank, so the star shows the best rank
		// reached while progress still uses the current count's rank data.
		CheckHighestRank();
		
		starAnimeCtrl.InitStarType(currentStarRankType, progess);

		txtCurrentFan.text = iCurrentFan.ToString();
	}

	/// <summary>
	/// Ratchet: a higher current rank is stored as the new highest; otherwise the current type is
	/// raised to the stored highest.
	/// </summary>
	private void CheckHighestRank()
	{
		int currentRank = (int)currentStarRankType;
		if (currentRank > highestRank)
		{
			highestRank = currentRank;

			PlayerPrefs.SetInt(CURRENT_HIGHEST_RANK, highestRank);
		}
		else
		{
			currentStarRankType = (RankingLevelType)highestRank;
		}
	}

	private void UpdateFan(int newFan)
	{
		if (iCurrentFan != newFan)
		{
			bool isGetFan = newFan > iCurrentFan ? true : false;

			iCurrentFan = newFan;

			if(isGetFan)
			{
				KwAudioManager.GetInstance().PlayAudioByName("get_fans");
			}
			else
			{
				KwAudioManager.GetInstance().PlayAudioByName("lose_fans");
			}

			// The label keeps the old count until the animation completes.
			fanAnimeCtrl.ChangeFanAnime(newFan, isGetFan, () => {
				txtCurrentFan.text = iCurrentFan.ToString();
			});

			UpdateStarRank();
            
			// Save fan
			pellaNo.gtVariableTable.SetValue(USER_TOTAL_FAN, KwGameManager.GetInstance().PlayerInfo.TotalFan);
		}
	}

	/// <summary>
	/// Runs CheckHighestRank first, so a rank-up is detected only when the count's rank exceeds the
	/// highest rank ever reached; losing fans never lowers the star and only moves the bar.
	/// </summary>
	private void UpdateStarRank()
	{
		KwRankingData rankIndexData = KwMasterData.GetRankDataByFan(iCurrentFan);
		RankingLevelType starType = (RankingLevelType)rankIndexData.RankId;

		CheckHighestRank();

		if (currentStarRankType < starType)
		{
			// Coming from RankNone, the panel first slides into view and the star animation starts
			// when the slide completes.
			bool isLastStar = (currentStarRankType == RankingLevelType.RankNone);

			bool isStarUp = ((int)starType - (int)currentStarRankType) > 0 ? true : false;

			currentStarRankType = starType;

			CheckHighestRank();

			float progess = (float)iCurrentFan / (float)rankIndexData.MaxFan;

            // RankA is shown with a full bar whatever the count.
            if (currentStarRankType == RankingLevelType.RankA)
                progess = 1;

            if (isLastStar)
			{
				HOTween.To(baseObject.transform, 0.3f,
					new TweenParms()
					.Prop("localPosition", new Vector3(hidePos.x, 0f, hidePos.y))
					.Ease(EaseType.EaseOutBack)
					.OnComplete(()=> 
					{
						starAnimeCtrl.ChangeStarRankAnimation(isStarUp, currentStarRankType, progess, (() =>
						{	
							starAnimeCtrl.SetRankProgess(progess);

							// The sound and popup are skipped when the new rank's numeric value is
							// 1 or less.
							if ((int)starType > 1)
							{
								KwAudioManager.GetInstance().PlayAudioByName("rank_up");

								ShowRankUpPopup(rankIndexData);
							}
						}));
					}));
			}
			else
			{
				starAnimeCtrl.ChangeStarRankAnimation(isStarUp, currentStarRankType, progess, (() =>
				{
					starAnimeCtrl.SetRankProgess(progess);

					if ((int)starType > 1)
					{
						KwAudioManager.GetInstance().PlayAudioByName("rank_up");

						ShowRankUpPopup(rankIndexData);
					}
				}));
			}
		}
		else
		{
			// No rank change: only the progress bar moves.
			float progess = (float)iCurrentFan / (float)rankIndexData.MaxFan;
			starAnimeCtrl.SetRankProgess(progess);
		}
	}

	/// <summary>
	/// Maps a rank to star and star-text sprite names; any other rank shows the unlisted star and
	/// hides the text image.
	/// </summary>
	public void SetStarText(Image sprStar, Image sprTextStar, RankingLevelType starType)
	{
		sprTextStar.gameObject.SetActive(true);
		
		string sprStarName = string.Empty;
		string sprTextStarName = string.Empty;

		if (starType == RankingLevelType.RankE)
		{
			sprStarName = "star_rank_e";
			sprTextStarName = "star_rank_text_e";
		}
		else if (starType == RankingLevelType.RankD)
		{
			sprStarName = "star_rank_d";
			sprTextStarName = "star_rank_text_d";
		}
		else if (starType == RankingLevelType.RankC)
		{
			sprStarName = "star_rank_c";
			sprTextStarName = "star_rank_text_c";
		}
		else if (starType == RankingLevelType.RankB)
		{
			sprStarName = "star_rank_b";
			sprTextStarName = "star_rank_text_b";
		}
        else if (starType == RankingLevelType.RankA)
        {
			sprStarName = "star_rank_a";
			sprTextStarName = "star_rank_text_a";
		}
		else
		{
            sprStarName = "star_rank_unlisted";
            sprTextStar.gameObject.SetActive(false);
        }

		sprStar.sprite = RankingSpriteManager.Instance.GetSpriteByName(sprStarName);
		sprTextStar.sprite = RankingSpriteManager.Instance.GetSpriteByName(sprTextStarName);
	}

	public void SetRankLabel(Image sprLbl, RankingLevelType starType)
	{
		string sprLblName = string.Empty;
		if(starType == RankingLevelType.RankE)
		{
			sprLblName = "rank_up_e";
		}
		else if(starType == RankingLevelType.RankD)
		{
			sprLblName = "rank_up_d";
		}
		else if(starType == RankingLevelType.RankC)
		{
			sprLblName = "rank_up_c";
		}
		else if(starType == RankingLevelType.RankB)
		{
			sprLblName = "rank_up_b";
		}
		else if (starType == RankingLevelType.RankA)
		{
			sprLblName = "rank_up_a";
		}

		sprLbl.sprite = RankingSpriteManager.Instance.GetSpriteByName(sprLblName);
	}

	public string GetPreMaxFanText(RankingLevelType starType)
	{
		// Previous rank's record, e.g. for rank id 3 this reads id 2's MaxFan.
		KwRankingData rankIndexData = KwMasterData.GetRankByRankId((int)starType - 1);
		return rankIndexData.MaxFan.ToString();
	}

	/// <summary>
	/// Creates the popup lazily and records the new rank on PlayerInfo before showing it; its OK
	/// destroys the popup, clears IsShowRankPopup and moves on to the share prompt.
	/// </summary>
	private void ShowRankUpPopup(KwRankingData currentRank)
	{
		if (rankUpPopupCtrl == null)
		{
			GameObject popup = HudController.GetInstance().CreateObject(rankUpPopupPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			rankUpPopupCtrl = popup.GetComponent<RankUpPopupController>();
		}

		IsShowRankPopup = true;

        KwGameManager.GetInstance().PlayerInfo.Rank = currentRank.RankId;

		rankUpPopupCtrl.SetData(currentRank, () => {
			Destroy(rankUpPopupCtrl.gameObject);
			rankUpPopupCtrl = null;

			IsShowRankPopup = false;

			ShowSNSShare(currentRank);

		});
	}

	private void ShowSNSShare(KwRankingData currentRank)
	{
		if (rankupSNSCtrl == null)
		{
			GameObject popup = HudController.GetInstance().CreateObject(rankupSNSPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			rankupSNSCtrl = popup.GetComponent<RankUpSNSPopupController>();
		}

		// Share path: the tweet text uses the previous rank's MaxFan, the threshold just passed.
		rankupSNSCtrl.ShowSNS(() => {
			Destroy(rankupSNSCtrl.gameObject);
			rankupSNSCtrl = null;

			KwRankingData previousRank = KwMasterData.GetRankByRankId(currentRank.RankId - 1);
			string msg = string.Format(twitterSNSShareMsg, previousRank.MaxFan);
			pellaNo.Objects.gtSingleton<TwitterUIManager>.Instance.Show(msg, false);

			// Both paths end by showing the system notification when a controller exists and
			// CheckShowNotifi returns false.
			if (SystemNotificationController.Instance != null
				&& !SystemNotificationController.Instance.CheckShowNotifi())
			{
				SystemNotificationController.Instance.ShowNotification();
			}

		}, ()=> {
			Destroy(rankupSNSCtrl.gameObject);
			rankupSNSCtrl = null;

			if (SystemNotificationController.Instance != null
				&& !SystemNotificationController.Instance.CheckShowNotifi())
			{
				SystemNotificationController.Instance.ShowNotification();
			}
		});
	}

	public void ShowRankingObject(bool isShow)
	{
		// Showing the panel sets the first-time flag so CheckTutorial later places it on screen.
		if (isShow && pellaNo.gtVariableTable.GetValue("show_ranking_first_time") == 0)
		{
			pellaNo.gtVariableTable.SetValue(gtHelpers.Hash("show_ranking_first_time"), 1);
		}

		// Shown panels move to the origin with EaseInBack; hidden ones return to hidePos with
		// EaseOutBack, over 0.3 seconds.
		Vector3 targetPos = hidePos;
		EaseType ease = EaseType.EaseInStrong;
		if (!isShow)
		{
			targetPos = hidePos;
			ease = EaseType.EaseOutBack;
		}
		else
		{
			targetPos = Vector3.zero;
			ease = EaseType.EaseInBack;
		}

		HOTween.To(baseObject.transform, 0.3f,
			new TweenParms()
			.Prop("localPosition", targetPos)
			.Ease(ease)
			);
	}

	public void EnableRankingObject()
	{
		baseObject.SetActive(true);
	}

	public void DisableRankingObject()
	{
		baseObject.SetActive(false);
	}

	private IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
	{
		yield return new WaitForSeconds(time);

		if (onFinish != null) onFinish();
	}

	private void OnDestroy()
	{
		Instance = null;
	}
}
