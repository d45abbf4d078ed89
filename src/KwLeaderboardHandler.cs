/*
 * Converts a decoded JSON array of leaderboard rows into records. Each record pairs a player
 * model, parsed by the player handler from the nested "user" object, with the row's follow flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KwLeaderboardHandler
{
    public static List<KwLeaderboardData> GetListLeaderboardInfo(object jsonContent)
    {

        var listLeaderboardData = new List<KwLeaderboardData>();
        var jsonResult = (Dictionary<string, object>[])jsonContent;



        foreach (var userObject in jsonResult)
        {
            // Null rows are skipped, so the list can be shorter than the input array.
            if(userObject != null)
            {
                KwLeaderboardData boardData = new KwLeaderboardData();
                //parse user
                Dictionary<string, object> userData = (Dictionary<string, object>)userObject["user"];

                //parse userData
                KwPlayerDataModel playerData = KwPlayerDataHandler.ParseUserInfo(userData);

                boardData.PlayerData = playerData;

                //parse isFollow
                bool isFollow = Convert.ToBoolean(userObject["is_followed"]);
                boardData.IsFollowed = isFollow;

                listLeaderboardData.Add(boardData);
                
            }

        }


        return listLeaderboardData;
    }
}
