/*
 * Shows a paged news popup whose list rows, detail view and read markers are all driven from here.
 * Initialize empties the list and the read-id set, opens the popup, and its show callback requests
 * page 1 from KwSystemManager; each response sets the page label, the arrow buttons and the list
 * rows. The read-id set is static, so list items query it through IsReadNewsOrNot. It is rebuilt
 * from a comma-separated PlayerPrefs string and written back when the popup closes. Opening an
 * entry marks it read and lowers the HUD news counter, which is stored on close before the close
 * callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsDialogController : PopupBase
{
	private const int MAX_ITEM_PER_PAGE = 9;

	/// <summary>
	/// Category tints picked by SetCategoryColor, given as 0–255 channel values divided by 255.
	/// </summary>
	public static Color noticeCategoryColor = new Color(162f / 255f, 162f / 255f, 162f / 255f);

	public static Color maintainCategoryColor = new Color(70f / 255f, 110f / 255f, 190f / 255f);

	public static Color updateCategoryColor = new Color(70f / 255f, 195f / 255f, 185f / 255f);

	public static Color campaignCategoryColor = new Color(230f / 255f, 200f / 255f, 40f / 255f);

	public static Color eventCategoryColor = new Color(169f / 255f, 110f / 255f, 240f / 255f);

	public static Color criticalCategoryColor = new Color(1, 125f / 255f, 125f / 255f);

	public static Color gachaCategoryColor = new Color(227f / 255f, 122f / 255f, 123f / 255f);

	public static Color otherCategoryColor = new Color(160f / 255f, 160f / 255f, 160f / 255f);

	[SerializeField]
	private NewsListController _newsListCtrl;

	[SerializeField]
	private GameObject detailPrefab;

	[SerializeField]
	private GameObject detailParent;
	[SerializeField]
	private Text _txtPageInfo;
	[SerializeField]
	private Button prePageButton;
	[SerializeField]
	private Button nextPageButton;
	private int iCurrentpage;
	private int totalPages;
	private NewsDetailController _newsDetailCtrl;
	/// <summary>
	/// Static and shared across instances. It is null until Initialize creates it, so
	/// IsReadNewsOrNot, SaveReadNews and SaveData expect Initialize to have run.
	/// </summary>
	static List<int> lstNewsRead;
	private Action _onClickClose;

	public void Initialize(Action onClickClose = null)
	{
		ResetData();
		_onClickClose = onClickClose;
		ShowPopup(0.3f, delegate
		{
			this.iCurrentpage = 1;
			this.GetNewsDataInfoOfPage(this.iCurrentpage);
		});
		// Stored as ids joined by commas, e.g. "12,7,30" becomes [12, 7, 30]. Empty segments are
		// skipped, and int.Parse throws on any non-numeric segment.
		string readIds = PlayerPrefs.GetString("KwNewsDataRead", string.Empty);
		if (lstNewsRead == null)
		{
			lstNewsRead = new List<int>();
		}
		lstNewsRead.Clear();
		if (readIds.Length > 0)
		{
			string[] ids = readIds.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				if (ids[i].Length > 0)
				{
					lstNewsRead.Add(int.Parse(ids[i]));
				}
			}
		}
	}

	/// <summary>
	/// Linear search of the read set. It returns true as soon as a matching id is found.
	/// </summary>
	public static bool IsReadNewsOrNot(int newsId)
	{
		bool result = false;
		for (int i = 0; i < lstNewsRead.Count; i++)
		{
			int readId = lstNewsRead[i];
			if (newsId == readId)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Only the first call for an id has any effect. Expired (IsOverTime) items are recorded as
	/// read without lowering the HUD count, and the count is clamped so it never drops below 0.
	/// </summary>
	public static void SaveReadNews(int newsId, bool isOverTime)
	{
		if (!IsReadNewsOrNot(newsId))
		{
			if (!isOverTime)
			{
				HudController.GetInstance().topHudController.numNews--;
				if (HudController.GetInstance().topHudController.numNews < 0)
				{
					HudController.GetInstance().topHudController.numNews = 0;
				}
			}
			lstNewsRead.Add(newsId);
		}
	}

	private void ResetData()
	{
		_newsListCtrl.ClearData();
		if (lstNewsRead != null)
		{
			lstNewsRead.Clear();
			lstNewsRead = null;
		}
	}

	/// <summary>
	/// The loading indicator is shown here and hidden in each of the three callbacks. Expired items
	/// on the fetched page are marked read silently before the list is rebuilt.
	/// </summary>
	private void GetNewsDataInfoOfPage(int page)
	{
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.GetNews(page, delegate(KwNewsDataInfo newsDataInfo)
		{
			// Only page 1 records the first entry's id under "NewsLastId".
			if (page == 1 && newsDataInfo.LstNewsData.Count > 0)
			{
				PlayerPrefs.SetInt("NewsLastId", newsDataInfo.LstNewsData[0].Id);
			}
			HudController.GetInstance().LoadingObj.SetActive(false);
			this.totalPages = newsDataInfo.TotalPage;
			foreach (KwNewsData item in newsDataInfo.LstNewsData)
			{
				if (item.IsOverTime)
				{
					NewsDialogController.SaveReadNews(item.Id, item.IsOverTime);
				}
			}
			this.UpdatePageInfo(page, newsDataInfo.TotalPage);
			this._newsListCtrl.Initialize(newsDataInfo.LstNewsData, OnClickDetail);
		}, delegate(KwServerResponse err)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, delegate(Exception e)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	/// <summary>
	/// Uses the totalPages field rather than its second argument. For example, page 1 of 3 hides
	/// previous and shows next, while page 3 of 3 shows previous and hides next.
	/// </summary>
	private void UpdatePageInfo(int page, int totalItem)
	{
		_txtPageInfo.text = page + "/" + totalPages;
		if (page <= 1)
		{
			prePageButton.gameObject.SetActive(false);
		}
		else
		{
			prePageButton.gameObject.SetActive(true);
		}
		if (page >= totalPages)
		{
			nextPageButton.gameObject.SetActive(false);
		}
		else
		{
			nextPageButton.gameObject.SetActive(true);
		}
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		// Runs before HidePopup because the hide callback's ResetData nulls the read set that
		// SaveData serializes.
		SaveData();
		HidePopup(0.3f, delegate
		{
			ResetData();
			if (_newsDetailCtrl)
			{
				UnityEngine.Object.Destroy(_newsDetailCtrl.gameObject);
				_newsDetailCtrl = null;
			}
			// Persists the counter as lowered by SaveReadNews during this session, then refreshes
			// the HUD notice.
			PlayerPrefs.SetInt("NewsNotificationNum", HudController.GetInstance().topHudController.numNews);
			HudController.GetInstance().topHudController.UpdateNotice();
			if (_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}

	/// <summary>
	/// Joins ids with commas and adds none after the last one, e.g. [5, 9] gives "5,9". An empty
	/// set stores an empty string.
	/// </summary>
	private void SaveData()
	{
		string readIds = string.Empty;
		for (int i = 0; i < lstNewsRead.Count; i++)
		{
			int readId = lstNewsRead[i];
			if (i == lstNewsRead.Count - 1)
			{
				readIds += readId;
			}
			else
			{
				readIds = readIds + readId + ",";
			}
		}
		PlayerPrefs.SetString("KwNewsDataRead", readIds);
		PlayerPrefs.Save();
	}

	private void OnClickDetail(NewsListItemController selectedItem)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// The detail view is created lazily and reused for later entries. OnClickClose destroys
		// it.
		if (_newsDetailCtrl == null)
		{
			GameObject detailObject = HudController.GetInstance().CreateObject(detailPrefab, detailParent, Vector3.zero);
			detailObject.transform.localScale = Vector3.one;
			_newsDetailCtrl = detailObject.GetComponent<NewsDetailController>();
		}
		SaveReadNews(selectedItem.newsData.Id, selectedItem.newsData.IsOverTime);
		selectedItem.UpdateReadState();
		_newsDetailCtrl.Initialize(selectedItem.newsData);
	}

	public void OnClickNextPage()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// On the last page the index stays the same, yet the page is still fetched again.
		if (iCurrentpage < totalPages)
		{
			iCurrentpage++;
		}
		GetNewsDataInfoOfPage(iCurrentpage);
	}

	public void OnClickPreviousPage()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if (iCurrentpage > 1)
		{
			iCurrentpage--;
		}
		GetNewsDataInfoOfPage(iCurrentpage);
	}

	/// <summary>
	/// Matching is exact and case-sensitive. Unknown keys log an error and fall back to grey, and a
	/// null key throws on Equals.
	/// </summary>
	public static void SetCategoryColor(Image img, string categoryKey)
	{
		if (categoryKey.Equals("notice"))
		{
			img.color = noticeCategoryColor;
		}
		else if (categoryKey.Equals("maintain"))
		{
			img.color = maintainCategoryColor;
		}
		else if (categoryKey.Equals("update"))
		{
			img.color = updateCategoryColor;
		}
		else if (categoryKey.Equals("campaign"))
		{
			img.color = campaignCategoryColor;
		}
		else if (categoryKey.Equals("event"))
		{
			img.color = eventCategoryColor;
		}
		else if (categoryKey.Equals("critical"))
		{
			img.color = criticalCategoryColor;
		}
		else if (categoryKey.Equals("gacha"))
		{
			img.color = gachaCategoryColor;
		}
		else
		{
			Debug.LogError("Have not process this " + categoryKey);
			img.color = otherCategoryColor;
		}
	}
}
