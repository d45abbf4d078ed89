/*
 * Rank-up popup: SetData fills the star images, the congratulation text and the current and next
 * rank items, picks one of two layouts depending on whether a higher rank exists, then waits for
 * scene loading to finish before animating the popup in. OnClickOK hides it and then runs the
 * caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankUpPopupController : PopupBase
{
	[SerializeField]
	private Image _imgLayout;

	[SerializeField]
	private Text _txtContent;

	private KwRankingData rankUpData;

	[SerializeField]
	private Image _imgStar;

	[SerializeField]
	private Image _imgStarText;

	[SerializeField]
	private RankUpItemPopupController _currentRankUpItem;

	[SerializeField]
	private RankUpItemPopupController _nextRankUpItem;

	[SerializeField]
	private GameObject _effectRotate;

	private System.Action _onClickOK;

	/// <summary>
	/// Format strings per rank; {0} receives the previous rank's maximum fan count from
	/// GetPreMaxFanText.
	/// </summary>
	private string contentRankD = "おめでとう！ファンが{0}人を越えたよ☆\nもっともっと人気者になっちゃおう！";

	private string contentRankC = "おめでとう！ファンが{0}人を越えたよ☆\nスターの仲間入りだね＾＾この調子でファンを増やそう！";

	private string contentRankB = "おめでとう！ファンが{0}人を越えたよ☆\nあなたの活躍にみんなが注目してるよ☆";

	private string contentRankA = "おめでとう！ファンが{0}人を越えたよ☆\n一流スターの仲間入りだね！";

	private Vector3 currentRankNormalPos = new Vector3(0, -300, 0);

	private Vector3 currentRankMaxPos = new Vector3(0, -320, 0);

	/// <summary>
	/// Layout pair: x is applied as the layout image's height and y as its vertical local position,
	/// e.g. a height of 589 at y 294.
	/// </summary>
	private Vector2 formPopupNormalRank = new Vector2(589f, 294);

	private Vector2 formPopupMaxRank = new Vector2(490, 240f);

	public void SetData(KwRankingData rankUpData, System.Action onClickOK)
	{
		_onClickOK = onClickOK;

		RankingLevelType t = (RankingLevelType)rankUpData.RankId;
		RankingController.Instance.SetStarText(_imgStar, _imgStarText, t);

		// Reads the rank id one below this rank, so the text shows the fan threshold just crossed.
		string prevFanStr = RankingController.Instance.GetPreMaxFanText(t);

		_currentRankUpItem.SetData(rankUpData, OnClickOK);

		// No rank above this one means the top rank: the next-rank item is hidden and the smaller
		// max layout is used.
		KwRankingData nextRank = KwMasterData.GetRankByRankId(rankUpData.RankId + 1);

		if (nextRank == null)
		{
			_txtContent.text = string.Format(contentRankA, prevFanStr);

			_nextRankUpItem.gameObject.SetActive(false);

			_imgLayout.rectTransform.sizeDelta = new Vector2(_imgLayout.rectTransform.sizeDelta.x, formPopupMaxRank.x);
			_imgLayout.gameObject.transform.localPosition = new Vector3(0, formPopupMaxRank.y, 0);

			_currentRankUpItem.transform.localPosition = currentRankMaxPos;
		}
		else
		{
			string message = string.Empty;
			if(t == RankingLevelType.RankD)
			{
				message = contentRankD;
			}
			else if(t == RankingLevelType.RankC)
			{
				message = contentRankC;
			}
			else if(t == RankingLevelType.RankB)
			{
				message = contentRankB;
			}
			else if(t == RankingLevelType.RankA)
			{
				message = contentRankA;
			}
			_txtContent.text = string.Format(message, prevFanStr);

			_imgLayout.rectTransform.sizeDelta = new Vector2(_imgLayout.rectTransform.sizeDelta.x, formPopupNormalRank.x);
			_imgLayout.gameObject.transform.localPosition = new Vector3(0, formPopupNormalRank.y, 0);
			
			_nextRankUpItem.gameObject.SetActive(true);
			// The next-rank item gets no callback; only the current item's button closes the
			// popup.
			_nextRankUpItem.SetData(nextRank, null);

			_currentRankUpItem.transform.localPosition = currentRankNormalPos;
		}

		StartCoroutine(CheckSceneLoading(() =>
		{
			ShowPopup(0.3f, () =>
			{
				_effectRotate.SetActive(true);
			});
		}));
	}

	/// <summary>
	/// Re-checks once per frame by starting a nested copy of itself until IsLoading is false, then
	/// runs onFinish.
	/// </summary>
	private IEnumerator CheckSceneLoading(System.Action onFinish)
	{
		if (KwGameManager.GetInstance().IsLoading)
		{
			yield return null;

			yield return StartCoroutine(CheckSceneLoading(onFinish));
		}
		else
		{
			onFinish();
		}
	}

	public void OnClickOK()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		_effectRotate.SetActive(false);
		HidePopup(0.3f, () =>
		{
			if (_onClickOK != null)
				_onClickOK();
		});		
	}
}
