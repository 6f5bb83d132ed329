/*
 * Talks to the server's /eventLeaderboard endpoint through the Elastic Beanstalk client to create
 * an event leaderboard, submit the current user's score and fetch the ranking. Each request
 * carries a command name and the session token from GameOnlineManager. Replies arrive on
 * callbacks. OnGotScores turns a fetched ranking into pm_topScoreList and appends the user's own
 * entry when it is not among the returned ranks. OnFinishUpdateScore stores the rank returned
 * after a score submission, which GetRankNumberForCurrentUser then reports. SetUserName must be
 * called before scoring, otherwise "Unknown" is sent as the user name.
 */
namespace Fenrivel.Online
{
	public class EventOnlineLeaderboard : OnlineLeaderboard
	{
		private const string KEY_USER_ID = "UserID";
		private const string KEY_USER_INFO = "UserRankInfo";
		private const string KEY_END_DATE = "EndDate";
		private const string KEY_RANK_LIST = "RankList";
		private const string KEY_RANK = "Rank";
		private const string KEY_SCORE = "Score";
		private const string KEY_TIMESTAMP = "Timestamp";
		private const string KEY_MY_USER_RANK_INFO = "MyUserRankInfo";

        /// <summary>
        /// Holds the rank read from the last successful AddNewScore reply; it stays 0 until such a
        /// reply arrives.
        /// </summary>
        private int _userRank;

		/// <summary>
		/// Chains to the four-argument constructor with THIS_WEEK as the default timestamp.
		/// </summary>
		public EventOnlineLeaderboard(GameOnlineManager gameOnlineManager, 
		                              Fenrivel.AWS.AWSElasticBeanStalk awsElasticBeanstalk,
		                              OnlineProfilePictureCollection profilePictureCollection) 
			: this(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK)
        {}

		private string _userName = "Unknown";

		public EventOnlineLeaderboard(GameOnlineManager gameOnlineManager, 
		                              Fenrivel.AWS.AWSElasticBeanStalk awsElasticBeanstalk,
		                              OnlineProfilePictureCollection profilePictureCollection,
		                              ELeaderboardTimestamp leaderboardTimestamp)
			:base(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, leaderboardTimestamp)
        {}

		public void SetUserName(string userName)
		{
			_userName = userName;
		}

		public string GetCurrentUserName()
		{
			return _userName;
		}

        public int GetRankNumberForCurrentUser()
        {
            return _userRank;
        }

		public void StartNewLeaderboard(string leaderboardID)
		{
			var paramDict = new System.Collections.Generic.Dictionary<string, string>();
			paramDict.Add("command", "new");
			paramDict.Add("leaderboard_id", leaderboardID);
			paramDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
			pm_awsElasticBeanstalk.API("/eventLeaderboard", paramDict, OnFinishCreateLeaderboard);
		}

		/// <summary>
		/// Sends the score together with the stored user name. OnFinishUpdateScore handles the
		/// reply; it updates only _userRank and leaves pm_topScoreList unchanged.
		/// </summary>
		public void AddNewScore(int newScore)
		{
			var paramDict = new System.Collections.Generic.Dictionary<string, string>();
			paramDict.Add("command", "addScore");
			paramDict.Add("user_name", _userName);
			paramDict.Add("score", newScore.ToString());
			paramDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
			pm_awsElasticBeanstalk.API("/eventLeaderboard", paramDict, OnFinishUpdateScore);
		}

		protected void OnFinishCreateLeaderboard()
		{
		}

		protected override void InternalRequestUpdateCurrentUserScore(int score)
		{

		}

		protected override void InternalRequestNewLeaderboard (int localFriendScoreCount, int topFriendScoreCount)
		{
			var paramDict = new System.Collections.Generic.Dictionary<string, string>();
			paramDict.Add("command", "getScores");
			// Asks for ranks starting at position 0 with a count of 10000 in one request; the
			// reply goes to OnRequestScoresReponsed.
			paramDict.Add("start_rank", "0");
			paramDict.Add("rank_count", "10000");
			paramDict.Add("access_token", pm_gameOnlineManager.GetSessionToken());
			pm_awsElasticBeanstalk.API("/eventLeaderboard", paramDict, OnRequestScoresReponsed);
		}

		protected override void OnGotScores (System.Collections.Generic.Dictionary<string, object> scoreJsonDict)
		{
			if(scoreJsonDict != null)
			{
				// The raw RankList entries are converted into pm_topScoreList, which is passed by
				// ref so the helper can fill or replace it.
				if(scoreJsonDict.ContainsKey(KEY_RANK_LIST))
				{
					object[] rankListRawArray = (object[]) scoreJsonDict[KEY_RANK_LIST];
					ClearAndAssignRawScore2OnlineScoreObjList(rankListRawArray, ref pm_topScoreList);
				}

				if(scoreJsonDict.ContainsKey(KEY_USER_INFO))
				{
					OnlineScoreObj userRankInfo = Obj2OnlineScoreObj(scoreJsonDict[KEY_USER_INFO] as System.Collections.Generic.Dictionary<string, object>);

					if(!userRankInfo.IsEmpty())
					{
						// The user's own entry is appended only when no entry with the same
						// m_userID is already in the ranking, so a user inside the fetched ranks
						// is not listed twice.
						bool alreadyHaveUserRank = false;

						for(int i=0; i<pm_topScoreList.Count; i++)
						{
							if(pm_topScoreList[i].m_userID == userRankInfo.m_userID)
							{
								alreadyHaveUserRank = true;
								break;
							}
						}

						if(!alreadyHaveUserRank)
						{
							pm_topScoreList.Add(userRankInfo);
						}
					}	
				}
			}

			// Reached even when the dictionary is null or lacks both keys, so the load-finished
			// step still runs.
			OnFinishLoadScores(null);
		}

        private void OnFinishUpdateScore(Fenrivel.AWS.AWSElasticReponse res)
        {
            // A reply with an error is ignored, and _userRank keeps its previous value.
            if(string.IsNullOrEmpty(res.m_error))
            {
                var jsonDict = JsonFx.Json.JsonReader.Deserialize(res.m_text) as System.Collections.Generic.Dictionary<string, object>;

                object userRankInfoRaw;

                // The rank is read from a nested dictionary: the reply's Rank entry holds a
                // dictionary whose own Rank entry is cast to int.
                if(jsonDict.TryGetValue(KEY_RANK, out userRankInfoRaw))
                {
                    var userRankInfo = (System.Collections.Generic.Dictionary<string, object>)userRankInfoRaw;
                    object userRankRaw;

                    if(userRankInfo.TryGetValue(KEY_RANK, out userRankRaw))
                    {
                        _userRank = (int)userRankRaw;
                    }
                }
            }

        }

		void OnFinishCreateLeaderboard(Fenrivel.AWS.AWSElasticReponse response)
		{

		}
	}

}
