using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads players and relations out of server responses. A user object has "uid" and may carry
/// "guid", "name", "cash", "diamond", "energy", "level", "xp", "rank", "fans", "location",
/// "avatar" (slot name to item id) and "thumb_last"; keys that are absent leave the model's
/// default. Other players come without the private balances.
/// </summary>
public class KwPlayerDataHandler
{
	/// <summary>
	/// The player's own data, from the content of global/initialize.
	/// </summary>
	public static KwPlayerDataModel GetPlayerInfo(object jsonContent)
	{
		return ParseUserInfo((Dictionary<string, object>)jsonContent);
	}

	/// <summary>
	/// The players of account/user/&lt;ids&gt;: an array of user objects.
	/// </summary>
	public static List<KwPlayerDataModel> GetListPlayerInfo(object jsonContent)
	{
		List<KwPlayerDataModel> players = new List<KwPlayerDataModel>();
		foreach (object item in (IEnumerable)jsonContent)
		{
			players.Add(ParseUserInfo((Dictionary<string, object>)item));
		}
		return players;
	}

	public static KwPlayerDataModel ParseUserInfo(Dictionary<string, object> userData)
	{
		KwPlayerDataModel player = new KwPlayerDataModel();
		player.UId = Convert.ToInt32(userData["uid"]);
		if (userData.ContainsKey("guid"))
		{
			player.GUId = Convert.ToString(userData["guid"]);
		}
		if (userData.ContainsKey("name"))
		{
			player.Name = Convert.ToString(userData["name"]);
		}
		if (userData.ContainsKey("cash"))
		{
			player.Coin = Convert.ToInt32(userData["cash"]);
		}
		if (userData.ContainsKey("diamond"))
		{
			player.Diamond = Convert.ToInt32(userData["diamond"]);
		}
		if (userData.ContainsKey("energy"))
		{
			player.Vitality = Convert.ToInt32(userData["energy"]);
		}
		if (userData.ContainsKey("level"))
		{
			player.Level = Convert.ToInt32(userData["level"]);
		}
		if (userData.ContainsKey("xp"))
		{
			player.XP = Convert.ToInt32(userData["xp"]);
		}
		if (userData.ContainsKey("rank"))
		{
			player.Rank = Convert.ToInt32(userData["rank"]);
		}
		if (userData.ContainsKey("fans"))
		{
			player.TotalFan = Convert.ToInt32(userData["fans"]);
		}
		if (userData.ContainsKey("location"))
		{
			player.Location = Convert.ToInt32(userData["location"]);
		}
		if (userData.ContainsKey("avatar"))
		{
			player.avatarJson = GetAvatarJson(userData["avatar"]);
		}
		if (userData.ContainsKey("thumb_last"))
		{
			player.ThumbLast = Convert.ToUInt32(userData["thumb_last"]);
		}
		return player;
	}

	/// <summary>
	/// The players of bleeper/contacts, followings and followers: an array of objects with "uid",
	/// "mutual" and optionally "state", "name", "level", "rank", "location", "is_npc",
	/// "friendship" (points), "friendship_lv", "favorite" (points), "favorite_lv", "avatar" and
	/// "thumb_last".
	/// </summary>
	public static List<KwPlayerRelationDataModel> GetPlayerRelation(object jsonContent)
	{
		List<KwPlayerRelationDataModel> relations = new List<KwPlayerRelationDataModel>();
		foreach (object entry in (IEnumerable)jsonContent)
		{
			Dictionary<string, object> item = (Dictionary<string, object>)entry;
			KwPlayerRelationDataModel relation = new KwPlayerRelationDataModel();
			relation.UId = Convert.ToInt32(item["uid"]);
			relation.IsMutual = Convert.ToBoolean(item["mutual"]);
			if (item.ContainsKey("state"))
			{
				relation.State = Convert.ToString(item["state"]);
			}
			if (item.ContainsKey("name"))
			{
				relation.Name = Convert.ToString(item["name"]);
			}
			if (item.ContainsKey("level"))
			{
				relation.Level = Convert.ToInt32(item["level"]);
			}
			if (item.ContainsKey("rank"))
			{
				relation.Rank = Convert.ToInt32(item["rank"]);
			}
			if (item.ContainsKey("location"))
			{
				relation.LocationId = Convert.ToInt32(item["location"]);
			}
			if (item.ContainsKey("is_npc"))
			{
				relation.IsNPC = Convert.ToBoolean(item["is_npc"]);
			}
			if (item.ContainsKey("friendship"))
			{
				relation.FriendShipPoint = Convert.ToInt32(item["friendship"]);
			}
			if (item.ContainsKey("friendship_lv"))
			{
				relation.FriendShipLv = Convert.ToInt32(item["friendship_lv"]);
			}
			if (item.ContainsKey("favorite"))
			{
				relation.FavoritePoint = Convert.ToInt32(item["favorite"]);
			}
			if (item.ContainsKey("favorite_lv"))
			{
				relation.FavoriteLv = Convert.ToInt32(item["favorite_lv"]);
			}
			if (item.ContainsKey("avatar"))
			{
				relation.AvatarJson = GetAvatarJson(item["avatar"]);
			}
			if (item.ContainsKey("thumb_last"))
			{
				relation.ThumbLast = Convert.ToUInt32(item["thumb_last"]);
			}
			relations.Add(relation);
		}
		return relations;
	}

	/// <summary>
	/// The avatar comes as an object of slot name to item id; the models keep it as JSON text.
	/// </summary>
	private static string GetAvatarJson(object avatar)
	{
		if (avatar == null || avatar is string)
		{
			return (string)avatar;
		}
		return MiniJSON.Json.Serialize(avatar);
	}
}
