/*
 * Keeps a global leaderboard in step with a web service reached through AWSElasticBeanStalk.API,
 * using the /updateGlobalScore and /getGlobalMonthlyLeaderboard endpoints. Score uploads and board
 * requests build form fields from the GameOnlineManager session, and pass a base-class method as
 * the completion callback. OnGotScores reads the parsed reply: the rank list replaces the
 * inherited top-score list. The player's own rank info becomes the current user entry, and is
 * appended to that list when the player is not already among the ranked rows. OnFinishLoadScores
 * closes every call.
 */
using Fenrivel.AWS;
using Fenrivel.Facebook;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.Online
{
    public class GlobalOnlineLeaderboard : OnlineLeaderboard
    {
        #region Constructors
        /// <summary>
        /// Defaults to THIS_WEEK. Only GLOBAL_LAST_MONTH changes the request, by adding a
        /// last_month flag.
        /// </summary>
        public GlobalOnlineLeaderboard(GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanstalk, OnlineProfilePictureCollection profilePictureCollection) : this(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK)
        {
        }

        public GlobalOnlineLeaderboard(GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanstalk, OnlineProfilePictureCollection profilePictureCollection, ELeaderboardTimestamp leaderboardTimestamp)
            : base(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, leaderboardTimestamp)
        {
        }
        #endregion
        protected override void InternalRequestUpdateCurrentUserScore(int score)
        {
            // Same login guard as the friend board: before login completes nothing is sent and
            // pm_isPublishingScore is not set.
            if (!pm_gameOnlineManager.m_logInCompleted)
            {
                return;
            }
            pm_isPublishingScore = true;
            Dictionary<string, string> postDict = new Dictionary<string, string>();
            postDict.Add("user_id", pm_gameOnlineManager.m_gameUserID);
            postDict.Add("user_name", pm_gameOnlineManager.GetUserName());
            postDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
            postDict.Add("score", score.ToString());
            postDict.Add("score_type", 0.ToString());
            // The fields and the score_type "0" match the friend board; only the endpoint differs.
            pm_awsElasticBeanstalk.API("/updateGlobalScore", postDict, OnFinishUpdateScore);
        }

        /// <summary>
        /// Both count arguments are ignored. The request always asks for ranks starting at 0 with a
        /// fixed count of 100.
        /// </summary>
        protected override void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount)
        {
            Dictionary<string, string> postDict = new Dictionary<string, string>();
            postDict.Add("user_id", pm_gameOnlineManager.m_gameUserID);
            postDict.Add("start_rank", (0).ToString());
            postDict.Add("rank_count", (100).ToString());
            postDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
            // Any other timestamp, THIS_WEEK included, sends no period flag.
            if(pm_leaderboardTimestamp == ELeaderboardTimestamp.GLOBAL_LAST_MONTH)
            {
                postDict.Add("last_month", "true");
            }
            pm_awsElasticBeanstalk.API("/getGlobalMonthlyLeaderboard", postDict, OnRequestScoresReponsed);
        }
        const string KEY_USER_ID = "UserID";
        const string KEY_USER_INFO = "UserRankInfo";
        const string KEY_END_DATE = "EndDate";
        const string KEY_RANK_LIST = "RankList";
        const string KEY_RANK = "Rank";
        const string KEY_SCORE = "Score";
        const string KEY_TIMESTAMP = "Timestamp";
        const string KEY_MY_USER_RANK_INFO = "MyUserRankInfo";
        /// <summary>
        /// A null reply skips all parsing but still reaches OnFinishLoadScores, leaving both the
        /// top list and the current user as they were.
        /// </summary>
        protected override void OnGotScores(Dictionary<string, object> scoreJsonDict)
        {
            if(scoreJsonDict != null)
            {
                // Without RankList the previous top list is kept, unlike the friend board, which
                // clears it.
                if(scoreJsonDict.ContainsKey(KEY_RANK_LIST))
                {
                    object[] scoreList = (object[])scoreJsonDict[KEY_RANK_LIST];
                    ClearAndAssignRawScore2OnlineScoreObjList(scoreList, ref pm_topScoreList);
                }
                if(scoreJsonDict.ContainsKey(KEY_USER_INFO))
                {
                    OnlineScoreObj curUserOnlineScoreObj = Obj2OnlineScoreObj(scoreJsonDict[KEY_USER_INFO] as Dictionary<string, object>);
                    // An empty user entry leaves the previous current user in place and adds
                    // nothing to the list.
                    if(!curUserOnlineScoreObj.IsEmpty())
                    {
                        m_currentUserOnlineScoreObj = curUserOnlineScoreObj;
                        bool curUserInRankList = false;
                        // Linear scan by user ID. With the 100 requested rows this is at most 100
                        // comparisons before deciding whether to append.
                        for(int i = 0 ; i < pm_topScoreList.Count ; i++)
                        {
                            if(pm_topScoreList[i].m_userID == curUserOnlineScoreObj.m_userID)
                            {
                                curUserInRankList = true;
                                break;
                            }
                        }
                        if(!curUserInRankList)
                        {
                            // The player is appended after the ranked entries, so 100 rows become
                            // 101. They get no cached picture here.
                            pm_topScoreList.Add(curUserOnlineScoreObj);
                        }
                    }
                }
            }
            // Runs for every reply, null or not, once the list and the current user are settled.
            OnFinishLoadScores();
        }

    }
}
