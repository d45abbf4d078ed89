/*
 * Holds one feed post as parsed by the feed handler, mixing public fields and auto-properties;
 * PostedAt already holds display text, and feedParams is set only for quest posts.
 */
using UnityEngine;

using System;

public class KwFeedDataModel
{
    #region Properties

    public int UId;

    public string InReplyTo { set; get; }

    public string Mentions { set; get; }

    public string CreateAt { set; get; }

    public string DeletedAt { set; get; }

    public int Id { set; get; }

    public string PostedAt { set; get; }

    public int TotalFavorite { set; get; }

    public bool IsMyFavorite { set; get; }

    public string Category;

    public string UserName { set; get; }

    public KwFeedParamsData feedParams;

    public string Content;

    public Int32 SpotId;

    public uint ThumbLast { set; get; }

    public string avatarJson;

    #endregion

    /// <summary>
    /// Builds a multi-line debug string with one label and value per line and no newline after the
    /// last flag. Category, DeletedAt, the user name, params, avatar and thumb are left out.
    /// </summary>
    public string GetDescription()
    {
        var desc = "Id" + this.Id + "\n";
        desc += "UId" + this.UId + "\n";
        
        desc += "Mentions:" + this.Mentions + "\n";
        desc += "Content:" + this.Content + "\n";
        desc += "SpodId:" + this.SpotId + "\n";

        desc += "InReplyTo:" + this.InReplyTo + "\n";
        desc += "CreatedAt:" + this.CreateAt + "\n";
        desc += "PostedAt:" + this.PostedAt + "\n";
        desc += "TotalFav:" + this.TotalFavorite + "\n";
        desc += "IsMyFav:" + this.IsMyFavorite.ToString();

        return desc;
    }
}

public class KwFeedParamsData
{
    public int NpcId;
    public int FanUpAmount;
    public string RealLocation;
}
