/*
 * Keeps a reusable pool of row objects under this transform for a page of news. Initialize grows
 * the pool to the item count and hides every row. It then fills and shows one row per item,
 * scrolls back to the top and sizes the content to the rows shown. ClearData destroys the whole
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsListController : MonoBehaviour
{
	[SerializeField]
	private NewsListItemController prefab;

	[SerializeField]
	private RectTransform rectObject;

	[SerializeField]
	private GridLayoutGroup grid;

	private List<NewsListItemController> lstItems = new List<NewsListItemController>();

	public void Initialize(List<KwNewsData> lstNewsData, Action<NewsListItemController> OnClickDetail)
	{
		InitializeItemList(lstNewsData.Count);
		for (int i = 0; i < lstNewsData.Count; i++)
		{
			KwNewsData data = lstNewsData[i];
			NewsListItemController newsListItemController = lstItems[i];
			newsListItemController.Initialize(data, OnClickDetail);
			newsListItemController.gameObject.SetActive(true);
		}
		rectObject.anchoredPosition = new Vector2(0f, 0f);
		// For example, 9 items with a cell height of 100 and top padding of 10 give a height of
		// 910.
		rectObject.sizeDelta = new Vector2(rectObject.sizeDelta.x, lstNewsData.Count * grid.cellSize.y + grid.padding.top);
	}

	private void InitializeItemList(int total)
	{
		if (lstItems.Count < total)
		{
			int missingCount = total - lstItems.Count;
			for (int i = 0; i < missingCount; i++)
			{
				NewsListItemController newsListItemController = UnityEngine.Object.Instantiate(prefab);
				// Names restart at 0 in each growth, so they can repeat across pages.
				newsListItemController.name = i.ToString();
				newsListItemController.transform.SetParent(base.transform);
				newsListItemController.transform.localScale = Vector3.one;
				lstItems.Add(newsListItemController);
			}
		}
		// Hides every pooled row so that rows left over from a longer earlier page stay hidden.
		for (int j = 0; j < lstItems.Count; j++)
		{
			NewsListItemController pooledItem = lstItems[j];
			pooledItem.gameObject.SetActive(false);
		}
	}

	public void ClearData()
	{
		for (int i = 0; i < lstItems.Count; i++)
		{
			UnityEngine.Object.Destroy(lstItems[i].gameObject);
		}
		lstItems.Clear();
	}
}
