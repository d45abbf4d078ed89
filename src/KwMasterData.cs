using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The master data of the game, filled by KwMasterDataHandler from master/all (or its cache), with
/// the lookups the screens use. A lookup that finds nothing returns null.
/// </summary>
public static class KwMasterData
{
	public static List<KwRankingData> LstRankData = new List<KwRankingData>();

	public static List<KwLevelData> LstLevelData = new List<KwLevelData>();

	public static List<KwFriendshipData> LstFriendshipData = new List<KwFriendshipData>();

	public static List<KwFavoriteshipData> LstFavoriteData = new List<KwFavoriteshipData>();

	/// <summary>
	/// Keyed by player level.
	/// </summary>
	public static Dictionary<int, KwQuestWeight> LstLotWeightData = new Dictionary<int, KwQuestWeight>();

	public static Dictionary<int, KwPackageData> LstPackageData = new Dictionary<int, KwPackageData>();

	public static List<KwMapData> LstMapData = new List<KwMapData>();

	public static Dictionary<int, KwAvatarData> LstAvatarData = new Dictionary<int, KwAvatarData>();

	public static Dictionary<int, KwInteriorData> LstInteriorData = new Dictionary<int, KwInteriorData>();

	public static Dictionary<int, KwShopItemData> LstAvatarShopData = new Dictionary<int, KwShopItemData>();

	public static Dictionary<int, KwShopItemData> LstInteriorShopData = new Dictionary<int, KwShopItemData>();

	public static Dictionary<int, KwShopItemData> LstEnergyShopData = new Dictionary<int, KwShopItemData>();

	public static Dictionary<int, KwShopItemData> LstCashShopData = new Dictionary<int, KwShopItemData>();

	public static Dictionary<int, KwNPCData> LstNPCData = new Dictionary<int, KwNPCData>();

	public static List<KwHelpData> LstHelpData = new List<KwHelpData>();

	public static Dictionary<int, KwFeatureData> LstFeatureData = new Dictionary<int, KwFeatureData>();

	public static List<KwAvatarRandom> LstAvatarRandom = new List<KwAvatarRandom>();

	public static Dictionary<int, KwPhotoBoothData> LstPhotoBoothData = new Dictionary<int, KwPhotoBoothData>();

	public static KwNPCData GetNPCDataById(int id)
	{
		KwNPCData data;
		LstNPCData.TryGetValue(id, out data);
		return data;
	}

	public static KwAvatarData GetAvatarDataById(int id)
	{
		KwAvatarData data;
		LstAvatarData.TryGetValue(id, out data);
		return data;
	}

	public static KwInteriorData GetInteriorDataById(int id)
	{
		KwInteriorData data;
		LstInteriorData.TryGetValue(id, out data);
		return data;
	}

	/// <summary>
	/// itemType is "avatar" or "interior"; other types have no item records.
	/// </summary>
	public static KwItemData GetItemDataById(string itemType, int id)
	{
		if (itemType == "avatar")
		{
			return GetAvatarDataById(id);
		}
		if (itemType == "interior")
		{
			return GetInteriorDataById(id);
		}
		return null;
	}

	public static KwMapData GetMapDataBySpotId(int spotId)
	{
		foreach (KwMapData map in LstMapData)
		{
			if (map.id == spotId)
			{
				return map;
			}
		}
		return null;
	}

	public static KwMapData GetMapDataBySceneName(string sceneName)
	{
		foreach (KwMapData map in LstMapData)
		{
			if (map.scene_name == sceneName)
			{
				return map;
			}
		}
		return null;
	}

	public static KwLevelData GetLevelDataByLevelId(int levelId)
	{
		foreach (KwLevelData level in LstLevelData)
		{
			if (level.LevelId == levelId)
			{
				return level;
			}
		}
		return null;
	}

	public static KwRankingData GetRankByRankId(int rankId)
	{
		foreach (KwRankingData rank in LstRankData)
		{
			if (rank.RankId == rankId)
			{
				return rank;
			}
		}
		return null;
	}

	/// <summary>
	/// The lowest rank whose MaxFan the fan count has not reached; past every rank, the highest
	/// one. For example, with MaxFan 100 for rank 0 and 1000 for rank 1, 99 fans give rank 0 and
	/// 100 fans rank 1.
	/// </summary>
	public static KwRankingData GetRankDataByFan(int fan)
	{
		KwRankingData found = null;
		KwRankingData highest = null;
		foreach (KwRankingData rank in LstRankData)
		{
			if (fan < rank.MaxFan && (found == null || rank.RankId < found.RankId))
			{
				found = rank;
			}
			if (highest == null || rank.RankId > highest.RankId)
			{
				highest = rank;
			}
		}
		return found != null ? found : highest;
	}

	/// <summary>
	/// The shop table of an item type: "avatar", "interior", "energy" or "cash".
	/// </summary>
	public static Dictionary<int, KwShopItemData> GetLstShopData(string itemType)
	{
		switch (itemType)
		{
		case "avatar":
			return LstAvatarShopData;
		case "interior":
			return LstInteriorShopData;
		case "energy":
			return LstEnergyShopData;
		case "cash":
			return LstCashShopData;
		}
		return null;
	}

	public static KwShopItemData GetShopDataById(string itemType, int id)
	{
		Dictionary<int, KwShopItemData> shopData = GetLstShopData(itemType);
		KwShopItemData data = null;
		if (shopData != null)
		{
			shopData.TryGetValue(id, out data);
		}
		return data;
	}

	public static KwPackageData GetPackageData(int id)
	{
		KwPackageData data;
		LstPackageData.TryGetValue(id, out data);
		return data;
	}

	public static KwQuestWeight GetQuestWeightData(int level)
	{
		KwQuestWeight data;
		LstLotWeightData.TryGetValue(level, out data);
		return data;
	}

	public static KwFriendshipData GetFriendshipDataByFriendshipLv(int friendshipLv)
	{
		foreach (KwFriendshipData friendship in LstFriendshipData)
		{
			if (friendship.FriendshipLevel == friendshipLv)
			{
				return friendship;
			}
		}
		return null;
	}

	/// <summary>
	/// The favour level of the NPC's rank that the player stands at with it. currentMax is the top
	/// favour level of that rank, currentLevelMaxExp the points the level holds. A level missing
	/// from the master data is found by the points instead: the first level whose MaxPoint they
	/// have not reached, or the top level.
	/// </summary>
	public static KwFavoriteshipData GetFavoriteDataByLevelAndCurrentPoint(KwNPCData npcData, int currentPoint, int favoriteLv, out int currentMax, out int currentLevelMaxExp)
	{
		List<KwFavoriteshipData> rankLevels = new List<KwFavoriteshipData>();
		foreach (KwFavoriteshipData favorite in LstFavoriteData)
		{
			if (favorite.Rank == npcData.Rank)
			{
				rankLevels.Add(favorite);
			}
		}
		rankLevels.Sort((a, b) => a.FavoriteshipLevel.CompareTo(b.FavoriteshipLevel));

		currentMax = 0;
		currentLevelMaxExp = 0;
		if (rankLevels.Count == 0)
		{
			return null;
		}
		currentMax = rankLevels[rankLevels.Count - 1].FavoriteshipLevel;

		KwFavoriteshipData found = rankLevels.Find(favorite => favorite.FavoriteshipLevel == favoriteLv);
		if (found == null)
		{
			found = rankLevels.Find(favorite => currentPoint < favorite.MaxPoint);
		}
		if (found == null)
		{
			found = rankLevels[rankLevels.Count - 1];
		}
		currentLevelMaxExp = found.MaxPoint;
		return found;
	}

	/// <summary>
	/// Reads a gacha feature's Params: "diamond", "btn_detail", "btn_gacha_circle",
	/// "btn_gacha_text" and "items", each item with "id", "type" and "rarity". An item of type
	/// "package" is a package.
	/// </summary>
	public static KwFeatureParamGachaData GetFeatureParamGacha(int featureId)
	{
		KwFeatureData feature;
		if (!LstFeatureData.TryGetValue(featureId, out feature) || feature.Params == null)
		{
			return null;
		}
		Dictionary<string, object> param = feature.Params;

		KwFeatureParamGachaData data = new KwFeatureParamGachaData();
		data.Diamond = Convert.ToInt32(param["diamond"]);
		data.BtnDetail = Convert.ToString(param["btn_detail"]);
		data.BtnGachaCircle = Convert.ToString(param["btn_gacha_circle"]);
		data.BtnGachaText = Convert.ToString(param["btn_gacha_text"]);
		data.LstGachaItemParam = new List<GachaItemParam>();
		if (param.ContainsKey("items") && param["items"] != null)
		{
			foreach (object entry in (IEnumerable)param["items"])
			{
				Dictionary<string, object> item = (Dictionary<string, object>)entry;
				GachaItemParam itemParam = new GachaItemParam();
				itemParam.Id = Convert.ToInt32(item["id"]);
				itemParam.Type = Convert.ToString(item["type"]);
				itemParam.rareType = Convert.ToString(item["rarity"]);
				itemParam.isPackage = itemParam.Type == "package";
				data.LstGachaItemParam.Add(itemParam);
			}
		}
		return data;
	}
}
