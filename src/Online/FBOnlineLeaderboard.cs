/*
 * Keeps a friends-only leaderboard in step with a web service reached through
 * AWSElasticBeanStalk.API. Score uploads and board requests each build a string dictionary of form
 * fields from the GameOnlineManager session, and pass a base-class method to API as the completion
 * callback. OnGotScores, an override of the base class, takes the parsed reply. It fills the
 * current user's entry and the inherited top-score list, then calls OnFinishLoadScores.
 */
using Fenrivel.AWS;
using Fenrivel.Facebook;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.Online
{
    public class FBOnlineLeaderboard : OnlineLeaderboard
    {
        #region Constructors
        /// <summary>
        /// Defaults to the THIS_WEEK board. The four-argument constructor lets LAST_WEEK be chosen,
        /// which InternalRequestNewLeaderboard turns into a last_week flag.
        /// </summary>
        public FBOnlineLeaderboard(GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanstalk, OnlineProfilePictureCollection profilePictureCollection) : this(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK)
        {
        }

        public FBOnlineLeaderboard(GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanstalk, OnlineProfilePictureCollection profilePictureCollection,ELeaderboardTimestamp leaderboardTimestamp)
            : base(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, leaderboardTimestamp)
        {
        }
        #endregion
        protected override void InternalRequestUpdateCurrentUserScore(int score)
        {
            // Before login completes the upload is dropped silently: nothing is sent and
            // pm_isPublishingScore is left untouched.
            if(!pm_gameOnlineManager.m_logInCompleted)
            {
                return;
            }
            // The flag is raised before the request goes out, so it is already set while the call
            // is outstanding. OnFinishUpdateScore is handed over as the completion callback.
            pm_isPublishingScore = true;
            Dictionary<string, string> postDict = new Dictionary<string, string>();
            postDict.Add("user_id", pm_gameOnlineManager.m_gameUserID);
            postDict.Add("user_name", pm_gameOnlineManager.GetUserName());
            postDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
            postDict.Add("score", score.ToString());
            // score_type is always sent as "0", the same value the leaderboard request asks for.
            postDict.Add("score_type", 0.ToString());
            pm_awsElasticBeanstalk.API("/updateScore", postDict, OnFinishUpdateScore);
        }

        protected override void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount)
        {
            Dictionary<string, string> postDict = new Dictionary<string, string>();
            postDict.Add("user_id", pm_gameOnlineManager.m_gameUserID);
            postDict.Add("game_id", pm_gameOnlineManager.m_gameID);
            postDict.Add("score_type", 0.ToString());
            // int.MaxValue acts as a sentinel that leaves the field out of the request. Any other
            // count, say 10, is sent as "10".
            if(topFriendScoreCount != int.MaxValue)
            {
                postDict.Add("topFriendScoreCount", topFriendScoreCount.ToString());
            }
            postDict.Add("localFriendScoreCount", localFriendScoreCount.ToString());
            postDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
            // Only LAST_WEEK adds a flag; THIS_WEEK or any other timestamp sends no period field.
            if(pm_leaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
            {
                postDict.Add("last_week", "true");
            }
            pm_awsElasticBeanstalk.API("/getFriendLeaderboard", postDict, OnRequestScoresReponsed);
        }

        protected override void OnGotScores(Dictionary<string, object> scoreJsonDict)
        {
            if (scoreJsonDict.ContainsKey("localFriendScores"))
            {
                object[] scoreList = scoreJsonDict["localFriendScores"] as object[];
                // The first local friend entry becomes the current user's row only when its user
                // ID matches m_gameUserID. Otherwise, or when the list is empty,
                // m_currentUserOnlineScoreObj keeps its previous value.
                if (scoreList.Length > 0)
                {
                    OnlineScoreObj curUserOnlineScoreObj = Obj2OnlineScoreObj(scoreList[0] as Dictionary<string, object>);
                    if (curUserOnlineScoreObj.m_userID == pm_gameOnlineManager.m_gameUserID)
                    {
                        Texture2D profilePicture;
                        // A cached picture, if present, is attached through
                        // CloneWithNewProfilePicture, whose result replaces the parsed object.
                        if (pm_profilePictureCollection.TryGetProfilePicture(curUserOnlineScoreObj.m_userID, out profilePicture))
                        {
                            curUserOnlineScoreObj = curUserOnlineScoreObj.CloneWithNewProfilePicture(profilePicture);
                        }
                        m_currentUserOnlineScoreObj = curUserOnlineScoreObj;
                    }
                }
            }
            // Unlike the current user, the top list is reset when the key is missing, so an old
            // board does not survive a reply without top scores.
            if (scoreJsonDict.ContainsKey("topFriendScores"))
            {
                object[] scoreList = scoreJsonDict["topFriendScores"] as object[];
                ClearAndAssignRawScore2OnlineScoreObjList(scoreList, ref pm_topScoreList);
            }
            else
            {
                pm_topScoreList.Clear();
            }
            
            // Reached on every path through this method, after both the current user and the top
            // list are settled.
            OnFinishLoadScores();
        }

    }
}
