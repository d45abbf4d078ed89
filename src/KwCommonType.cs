/*
 * Declares plain data holders for news entries, news paging, photo-booth stock, player profiles,
 * player relations and leaderboard rows, plus the label strings for news categories. No type here
 * has behavior except the photo-booth constructor, which zeroes its counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;
using pellaNo;
using pellaNo.Objects;
using UnityEngine.UI;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;

public class KwNewsType
{
	/// <summary>
	/// Display labels, one for each news category kind.
	/// </summary>
	public const string NewsCritical	= "重要";
	public const string NewsEvent		= "イベント";
	public const string NewsUpdate		= "アップデート";
	public const string NewsNotice		= "おしらせ";
	public const string NewsMaintain	= "メンテナンス";
	public const string NewsCampaign	= "キャンペーン";
	public const string NewsGacha		= "ガチャ";
}
public class KwNewsData
{
    public int      Id;
    public string   CategoryType;
    public string   Category;
    public string   Title;
    public string   Body;
    public string   ImgUrl;
	public bool 	IsOverTime;
    public string   CreatedAt;
    public string 	UpdatedAt;
}

public class KwNewsDataInfo
{
    /// <summary>
    /// Holds the entries of one page; the two counters below describe that page's size and the
    /// total number of pages.
    /// </summary>
    public List<KwNewsData>  LstNewsData;

	public int	TotalItemInCurrentPage;
	public int	TotalPage;
}

public class KwMyPhotoBoothData
{
	public int	Id;
	public int	Quantity;
	public int	GiftAbleQuatity;

	/// <summary>
	/// Every count starts at zero, so a new record means no stock and nothing giftable.
	/// </summary>
	public KwMyPhotoBoothData()
	{
		Id				= 0;
		Quantity		= 0;
		GiftAbleQuatity = 0;
	}
}

/// <summary>
/// Only this model is marked Serializable. Most of its data are auto-properties, while avatarJson
/// is a plain public field.
/// </summary>
[Serializable]
public class KwPlayerDataModel
{
    // Static Info of the player
    public int      UId { get; set; }
    public string   GUId { get; set; }
    public string   Name { get; set; }
    public int      Coin { get; set; }
    public int      Diamond { get; set; }
    public int      Vitality { get; set; }
    public int      Level { get; set; }
    public int      XP { get; set; }
    public int      Rank { get; set; }
	public int		TotalFan { get; set; }
	public int 		Location { get; set; }

    public string avatarJson;

    public uint 	ThumbLast { get; set; }
}

public class KwPlayerRelationDataModel
{
    /// <summary>
    /// Keeps the relation state (follow state, mutuality, friendship and favorite values) and a
    /// summary of the other player's profile in one flat record.
    /// </summary>
    public int      UId { get; set; }
    public string   State { get; set; }
    public bool     IsMutual { get; set; }
    public int      FriendShipPoint { get; set; }
    public int      FriendShipLv { get; set; }

    public string Name { get; set; }
    public int Level { get; set; }
    public int Rank { get; set; }
    public int LocationId { get; set; }
    public bool IsNPC { get; set; }
    
    // Appreciate
    public int FavoritePoint { get; set; }
    public int FavoriteLv { get; set; }

    public string AvatarJson { get; set; }

    public uint ThumbLast { get; set; }
}

public class KwLeaderboardData
{
    /// <summary>
    /// Pairs a full player record with whether the current player follows that player.
    /// </summary>
    public KwPlayerDataModel     PlayerData;
    public bool                 IsFollowed;
}
