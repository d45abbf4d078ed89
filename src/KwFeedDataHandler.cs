using UnityEngine;

using System.Collections.Generic;
using System;

public class KwFeedDataHandler : MonoBehaviour
{
		
    /// <summary>
    /// Expects an array of entries, each with a "data" dictionary for the post and top-level
    /// posted_at, favorite and user fields.
    /// </summary>
    public static List<KwFeedDataModel> GetFeedData(object jsonContent)
    {
        List<KwFeedDataModel> listFeed = new List<KwFeedDataModel>();

        Dictionary<string, object>[] data = (Dictionary<string, object>[])jsonContent;

        foreach (Dictionary<string, object> item in data)
        {
            var feedDataModel = new KwFeedDataModel();

            //spot data
            var spotData = (Dictionary<string, object>)item["data"];
            feedDataModel.Id = Convert.ToInt32(spotData["id"]);
            feedDataModel.UId = Convert.ToInt32(spotData["uid"]);
            feedDataModel.Category = Convert.ToString(spotData["category"]);
            feedDataModel.Mentions = Convert.ToString(spotData["mentions"]);
            // Only quest posts carry params with the NPC, fan gain and location.
            if(feedDataModel.Category == "quest")
            {

                var feeparamsData = (Dictionary<string, object>)spotData["params"];
                // A JSON null for params is cast to null and skipped. A missing key still throws.
                if(feeparamsData != null)
                {
                    feedDataModel.feedParams = new KwFeedParamsData();
                    feedDataModel.feedParams.NpcId = Convert.ToInt32(feeparamsData["npc_id"]);
                    feedDataModel.feedParams.FanUpAmount = Convert.ToInt32(feeparamsData["fans"]);
                    feedDataModel.feedParams.RealLocation = Convert.ToString(feeparamsData["real_location"]);
                }
            }
            // Convert.ToString of a null value gives null, so empty server fields stay null.
            feedDataModel.Content = Convert.ToString(spotData["text"]);
            feedDataModel.SpotId = Convert.ToInt32(spotData["spot_id"]);
            feedDataModel.InReplyTo = Convert.ToString(spotData["in_reply_to"]);
            feedDataModel.CreateAt = Convert.ToString(spotData["created_at"]);
            feedDataModel.DeletedAt = Convert.ToString(spotData["deleted_at"]);

            // Unix seconds. Values past Int32.MaxValue throw OverflowException.
            int postedAtUnixTime = Convert.ToInt32(item["posted_at"]);

            feedDataModel.PostedAt = gtHelpers.GetTimeDifferent(postedAtUnixTime);
            feedDataModel.IsMyFavorite = Convert.ToBoolean(item["is_favorited_by_you"]);
            feedDataModel.TotalFavorite = Convert.ToInt32(item["num_favorited"]);
            feedDataModel.UserName = Convert.ToString(item["user_name"]);
            
            // user_avatar and thumb_last are optional. The other keys must exist or parsing
            // throws.
            if(item.ContainsKey("user_avatar"))
            {
                feedDataModel.avatarJson = Convert.ToString(item["user_avatar"]);
            }
            if(item.ContainsKey("thumb_last"))
            {
                feedDataModel.ThumbLast = Convert.ToUInt32(item["thumb_last"]);
            }

            listFeed.Add(feedDataModel);
        }

        return listFeed;
    }
		
}
