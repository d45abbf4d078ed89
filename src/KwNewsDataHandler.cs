using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads a page of news out of info/index. The content holds "total_pages" and "data", an array
/// of entries with "id", "category" (a key such as "notice"), "title", "body", "img_url",
/// "is_over_time", "created_at" and "updated_at". Without a data key the page is empty.
/// </summary>
public class KwNewsDataHandler
{
	public static KwNewsDataInfo GetGiftDataInfo(object jsonContent)
	{
		Dictionary<string, object> content = (Dictionary<string, object>)jsonContent;

		KwNewsDataInfo info = new KwNewsDataInfo();
		info.LstNewsData = new List<KwNewsData>();
		info.TotalPage = Convert.ToInt32(content["total_pages"]);

		if (content.ContainsKey("data") && content["data"] != null)
		{
			foreach (object entry in (IEnumerable)content["data"])
			{
				Dictionary<string, object> item = (Dictionary<string, object>)entry;
				KwNewsData news = new KwNewsData();
				news.Id = Convert.ToInt32(item["id"]);
				news.CategoryType = Convert.ToString(item["category"]);
				news.Category = GetCategoryName(news.CategoryType);
				news.Title = Convert.ToString(item["title"]);
				news.Body = Convert.ToString(item["body"]);
				if (item.ContainsKey("img_url"))
				{
					news.ImgUrl = Convert.ToString(item["img_url"]);
				}
				if (item.ContainsKey("is_over_time"))
				{
					news.IsOverTime = Convert.ToBoolean(item["is_over_time"]);
				}
				news.CreatedAt = Convert.ToString(item["created_at"]);
				if (item.ContainsKey("updated_at"))
				{
					news.UpdatedAt = Convert.ToString(item["updated_at"]);
				}
				info.LstNewsData.Add(news);
			}
		}
		info.TotalItemInCurrentPage = info.LstNewsData.Count;
		return info;
	}

	/// <summary>
	/// The label shown for a category key; an unknown key is shown as it is.
	/// </summary>
	private static string GetCategoryName(string categoryKey)
	{
		switch (categoryKey)
		{
		case "critical":
			return KwNewsType.NewsCritical;
		case "event":
			return KwNewsType.NewsEvent;
		case "update":
			return KwNewsType.NewsUpdate;
		case "notice":
			return KwNewsType.NewsNotice;
		case "maintain":
			return KwNewsType.NewsMaintain;
		case "campaign":
			return KwNewsType.NewsCampaign;
		case "gacha":
			return KwNewsType.NewsGacha;
		}
		return categoryKey;
	}
}
