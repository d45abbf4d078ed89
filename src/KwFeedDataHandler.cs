/*
 * Builds feed post models from a decoded JSON array. In each entry the post fields sit under
 * "data", while posting time, favorite info and user name sit beside it. Quest posts also get a
 * params record. The avatar JSON and the thumb stamp are copied only when their keys exist.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class KwFeedDataHandler : MonoBehaviour
{
		
    public static List<KwFeedDataModel> GetFeedData(object jsonContent)
    {
        List<KwFeedDataModel> listFeed = new List<KwFeedDataModel>();

        Dictionary<string, object>[] feedEntries = (Dictionary<string, object>[])jsonContent;

        foreach (Dictionary<string, object> feedEntry in feedEntries)
        {
            var feedDataModel = new KwFeedDataModel();

            //spot data
            var spotData = (Dictionary<string, object>)feedEntry["data"];
            // Every key read without a check is required, and a missing one throws
            // KeyNotFoundException; a null value becomes 0, an empty string or false through
            // Convert.
            feedDataModel.Id = Convert.ToInt32(spotData["id"]);
            feedDataModel.UId = Convert.ToInt32(spotData["uid"]);
            feedDataModel.Category = Convert.ToString(spotData["category"]);
            feedDataModel.Mentions = Convert.ToString(spotData["mentions"]);
            // Only quest posts read params. A quest whose params value is null keeps feedParams
            // null, while a missing params key throws.
            if(feedDataModel.Category == "quest")
            {

                var paramsData = (Dictionary<string, object>)spotData["params"];
                if(paramsData != null)
                {
                    feedDataModel.feedParams = new KwFeedParamsData();
                    feedDataModel.feedParams.NpcId = Convert.ToInt32(paramsData["npc_id"]);
                    feedDataModel.feedParams.FanUpAmount = Convert.ToInt32(paramsData["fans"]);
                    feedDataModel.feedParams.RealLocation = Convert.ToString(paramsData["real_location"]);
                }
            }
            feedDataModel.Content = Convert.ToString(spotData["text"]);
            feedDataModel.SpotId = Convert.ToInt32(spotData["spot_id"]);
            feedDataModel.InReplyTo = Convert.ToString(spotData["in_reply_to"]);
            feedDataModel.CreateAt = Convert.ToString(spotData["created_at"]);
            feedDataModel.DeletedAt = Convert.ToString(spotData["deleted_at"]);

            // posted_at is read as an int of Unix seconds and turned into display text by the
            // helper, so PostedAt never holds the raw timestamp.
            int postedAtUnixTime = Convert.ToInt32(feedEntry["posted_at"]);

            feedDataModel.PostedAt = gtHelpers.GetTimeDifferent(postedAtUnixTime);
            feedDataModel.IsMyFavorite = Convert.ToBoolean(feedEntry["is_favorited_by_you"]);
            feedDataModel.TotalFavorite = Convert.ToInt32(feedEntry["num_favorited"]);
            feedDataModel.UserName = Convert.ToString(feedEntry["user_name"]);
            
            // Both keys are optional; when one is absent, avatarJson stays null or ThumbLast stays
            // 0.
            if(feedEntry.ContainsKey("user_avatar"))
            {
                feedDataModel.avatarJson = Convert.ToString(feedEntry["user_avatar"]);
            }
            if(feedEntry.ContainsKey("thumb_last"))
            {
                feedDataModel.ThumbLast = Convert.ToUInt32(feedEntry["thumb_last"]);
            }

            listFeed.Add(feedDataModel);
        }

        return listFeed;
    }
		
}
