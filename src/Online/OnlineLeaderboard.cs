/*
 * Keeps one period's leaderboard for the signed-in player: a list of score entries sorted by
 * score, the player's own entry, and the entry that the player's own entry replaced. A concrete
 * subclass sends the network requests through the abstract Internal methods. Its response handlers
 * pass JSON to OnRequestScoresReponsed, which calls the abstract OnGotScores. Results are
 * announced through OnFinishLoadScores. A leaderboard request made while a score is being
 * published is held back, with its counts cached, until OnFinishUpdateScore runs. A shared
 * profile-picture collection later adds pictures to the player's entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using JsonFx.Json;
using Fenrivel;
using Fenrivel.Scene;
using Fenrivel.Facebook;
using Fenrivel.AWS;

namespace Fenrivel.Online
{
	public abstract class OnlineLeaderboard
	{
		/// <summary>
		/// Null until scores arrive or the player posts a first score; RequestNewLeaderboard resets
		/// it to null.
		/// </summary>
		private OnlineScoreObj? _currentUserOnlineScoreObj;
		/// <summary>
		/// Holds the player's entry from before the last picture-bearing replacement, so callers
		/// can compare the old result with the new one.
		/// </summary>
		private OnlineScoreObj? _previousUserOnlineScoreObj;
		private GameOnlineManager _gameOnlineManager;
		private OnlineProfilePictureCollection _profilePictureCollection;
		protected List<OnlineScoreObj> pm_topScoreList;
		private bool _isRequestingLeaderboard;
		protected bool pm_isPublishingScore;
		public bool m_isScoresReady{get;private set;}
		public bool m_isBeingDestroy{get;private set;}
		private MonoBehaviour _monoBehaviour;
		private AWSElasticBeanStalk _awsElasticBeanstalk;
		private int _cacheLocalFriendScore;
		private int _cacheTopFriendScore;
		/// <summary>
		/// These two fields are only declared in the code shown here and are not read or written by
		/// it.
		/// </summary>
		private int _cacheNextScoreCount;
		private ENextScoreDirection _cacheNextScoreDirection;
		private ELeaderboardTimestamp _leaderboardTimestamp;
		public event OnLeaderboardFinishLoadScores me_onLeaderboardFinishLoadScores;
		public bool m_isRequesting
		{get{return _isRequestingLeaderboard;}}
		public OnlineScoreObj? m_currentUserOnlineScoreObj
		{
			get
			{
				return _currentUserOnlineScoreObj;
			}
			protected set
			{
				// The old entry is saved as previous only when the incoming entry has a profile
				// picture. Setting null, or setting an entry without a picture, leaves previous
				// unchanged.
				if(value != null)
				{
					if(value.Value.m_profilePicture!=null)
					{
						_previousUserOnlineScoreObj = _currentUserOnlineScoreObj;
					}
				}
				_currentUserOnlineScoreObj = value;
			}
		}
		public OnlineScoreObj? m_previousUserOnlineScoreObj
		{get{return _previousUserOnlineScoreObj;}}
		public ELeaderboardTimestamp m_leaderboardTimestamp{get{return _leaderboardTimestamp;}}
		protected GameOnlineManager pm_gameOnlineManager{get{return _gameOnlineManager;}}
		protected OnlineProfilePictureCollection pm_profilePictureCollection{get{return _profilePictureCollection;}}
		protected AWSElasticBeanStalk pm_awsElasticBeanstalk{get{return _awsElasticBeanstalk;}}
		protected ELeaderboardTimestamp pm_leaderboardTimestamp{get{return _leaderboardTimestamp;}}

		public ReadOnlyCollection<OnlineScoreObj> GetTopScore()
		{
			// Returns null while a request is pending, after a failed load, or after Destroy, so
			// callers must check for null before reading.
			if(m_isScoresReady == false || m_isBeingDestroy)
			{
				return null;
			}
			return pm_topScoreList.AsReadOnly();
		}


		public int GetFriendCount()
		{
			return pm_topScoreList.Count;
		}

		int GetUserScoreIndex(string userId, List<OnlineScoreObj> scores)
		{
			for(int i0=0, iC=scores.Count; i0<iC; ++i0)
			{
				// Matches on the logged-in game user ID, and returns -1 when the player has no
				// entry.
				if (_gameOnlineManager.m_gameUserID == scores[i0].m_userID)
				{
					return i0;
				}
			}
			return -1;
		}

		int ScoreComparison(OnlineScoreObj a, OnlineScoreObj b)
		{
			// The sign is negated so that higher scores sort first.
			int ret = -a.m_score.CompareTo(b.m_score);
			if(ret == 0)
			{
				// On equal scores the player's own entry sorts after the other players, so a tie
				// never lifts the player above a friend. Other tied entries are ordered by user
				// name.
				if(a.m_userID == _gameOnlineManager.m_gameUserID)
				{
					ret = 1;
				}else if(b.m_userID == _gameOnlineManager.m_gameUserID)
				{
					ret = -1;
				}else
				{
					ret = String.Compare(a.m_userName, b.m_userName);
				}

			}
			return ret;
		}

		void SortScoreList(ref List<OnlineScoreObj> score)
		{
			score.Sort(ScoreComparison);
			if(score.Count<1)
			{
				return;
			}

			// Ranks are renumbered from the smallest positive rank in the list, so a partial
			// window of a larger board keeps its offset. For example, ranks 5, 6 and 7 plus a new
			// entry with rank int.MaxValue become 5, 6, 7 and 8 in sorted order. If no rank is
			// positive, or the only rank is int.MaxValue, numbering starts at 1.
			int minRank = int.MaxValue;
			for(int i0=0, iC=score.Count; i0<iC; ++i0)
			{
				if(minRank > score[i0].m_rank)
				{
					if(score[i0].m_rank > 0)
					{
						minRank = score[i0].m_rank;
					}
				}
			}
			if(minRank == int.MaxValue)
			{
				minRank = 1;
			}
			for (int i0=0, iC=score.Count; i0<iC; ++i0)
			{
				score[i0]=score[i0].CloneWithNewRank(minRank+i0);
			}
		}

		public bool UpdateAndPublishIfUserNewTopScoreIsHigher(int newScore)
		{
			// Last week's board is closed, so new scores never go to it.
			if(this.m_leaderboardTimestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return false;
			}
			if(m_isScoresReady == false)
			{
				return false;
			}
			if(this.m_currentUserOnlineScoreObj != null)
			{
				if(this.m_currentUserOnlineScoreObj.Value.m_score < newScore)
				{
					// The score is published before the local list is changed. The local entry is
					// only replaced if it is lower, and the method still returns true when the
					// player is not in the list.
					InternalRequestUpdateCurrentUserScore(newScore);
					int index = GetUserScoreIndex(_gameOnlineManager.m_gameUserID, pm_topScoreList);
					if (index>=0)
					{
						if(pm_topScoreList[index].m_score < newScore)
						{
							UnityEngine.Debug.Log("Update new score.");
							pm_topScoreList[index]=pm_topScoreList[index].CloneWithNewScore(newScore);
							SortScoreList(ref pm_topScoreList);
							index = GetUserScoreIndex(_gameOnlineManager.m_gameUserID, pm_topScoreList);
							m_currentUserOnlineScoreObj = pm_topScoreList[index];
						}
					}
					return true;
				}
			}
			if(m_currentUserOnlineScoreObj == null)
			{
				UnityEngine.Debug.Log("Update new score because current score don't have value.");
				InternalRequestUpdateCurrentUserScore(newScore);
				// Rank int.MaxValue is a placeholder that SortScoreList replaces. Because it is
				// never chosen as the minimum rank, it cannot shift the numbering of the others.
				OnlineScoreObj myNewScore = new OnlineScoreObj(newScore, int.MaxValue, _gameOnlineManager.m_gameUserID, _gameOnlineManager.GetUserName(),	_gameOnlineManager.GetUserPicture());
				pm_topScoreList.Add(myNewScore);
				SortScoreList( ref pm_topScoreList);
				int index = GetUserScoreIndex(_gameOnlineManager.m_gameUserID, pm_topScoreList);
				// The index is always valid here because the entry was just added.
				m_currentUserOnlineScoreObj = pm_topScoreList[index];
				return true;
			}
			UnityEngine.Debug.Log("This is not new high score. don't update");
			return false;
		}


		public OnlineLeaderboard(GameOnlineManager gameOnlineManager, 
			AWSElasticBeanStalk awsElasticBeanstalk, 
			OnlineProfilePictureCollection profilePictureCollection)
			: this(gameOnlineManager, awsElasticBeanstalk, profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK)
		{
		}

		public OnlineLeaderboard(GameOnlineManager gameOnlineManager, 
			AWSElasticBeanStalk awsElasticBeanstalk, 
			OnlineProfilePictureCollection profilePictureCollection,
			ELeaderboardTimestamp leaderboardTimestamp)
		{
			_gameOnlineManager = gameOnlineManager;
			_awsElasticBeanstalk = awsElasticBeanstalk;
			_leaderboardTimestamp = leaderboardTimestamp;
			m_isScoresReady = false;
			m_isBeingDestroy = false;
			_isRequestingLeaderboard = false;
			pm_isPublishingScore = false;
			pm_topScoreList = new List<OnlineScoreObj>();
			_profilePictureCollection = profilePictureCollection;
			// These handlers stay subscribed until Destroy removes them.
			_profilePictureCollection.me_onFinishAllRequest += OnFinishAllRequestProfilePicture;
			_profilePictureCollection.me_onRequestProfilePictureError += OnRequestProfileError;
		}


		public void RequestNewLeaderboard(int topFriendScoreCount)
		{
			if(_gameOnlineManager.m_logInCompleted == false)
			{
				return;
			}
			if(this.m_isBeingDestroy || _isRequestingLeaderboard)
			{
				return;
			}
			// Only one local entry, the player's own, is requested; the top count comes from the
			// caller.
			int localFriendScoreCount = 1;
			UnityEngine.Debug.Log("Request localFriendCount="+localFriendScoreCount+", topFriendCount="+topFriendScoreCount);
			m_isScoresReady = false;
			_isRequestingLeaderboard = true;
			// Clearing the player's entry does not touch previous, because the setter ignores
			// null.
			this.m_currentUserOnlineScoreObj = null;
			if(pm_isPublishingScore == false)
			{
				InternalRequestNewLeaderboard(localFriendScoreCount, topFriendScoreCount);
			}else
			{
				// A publish is in flight, so the request is deferred. OnFinishUpdateScore sends it
				// with these cached counts.
				_cacheLocalFriendScore = localFriendScoreCount;
				_cacheTopFriendScore = topFriendScoreCount;
			}
		}

		protected abstract void InternalRequestUpdateCurrentUserScore(int score);
		protected abstract void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount);

		protected void OnFinishLoadScores(FBRequestError? error = null)
		{
			if(error == null)
			{
				// Ready is only set on success. The event fires either way, and its first argument
				// is true on failure.
				m_isScoresReady = true;
			}

			if(me_onLeaderboardFinishLoadScores!=null)
			{
				me_onLeaderboardFinishLoadScores(error!=null, this);
			}
		}


		void OnFinishAllRequestProfilePicture (OnlineProfilePictureCollection profilePictureCollection)
		{
			if(_currentUserOnlineScoreObj != null)
			{
				Texture2D profilePic;
				if(profilePictureCollection.TryGetProfilePicture(_currentUserOnlineScoreObj.Value.m_userID, out profilePic))
				{
					// Goes through the property setter, so the picture-less entry being replaced
					// is saved as previous.
					m_currentUserOnlineScoreObj = _currentUserOnlineScoreObj.Value.CloneWithNewProfilePicture(profilePic);
				}
			}
		}

		void OnRequestProfileSuccess(OnlineProfilePictureCollection profilePictureCollection, string userID, Texture2D profilePicture)
		{

		}
		void OnRequestProfileError(OnlineProfilePictureCollection profilePictureCollection, string userID, FBRequestError err)
		{

		}

		protected OnlineScoreObj Obj2OnlineScoreObj(Dictionary<string, object> objDict)
		{
			if(objDict.Count > 0)
			{
				// A non-empty dictionary must contain UserID, Score and Rank, or the indexer
				// throws. A missing UserName becomes "None".
				String userId = objDict["UserID"] as string;
				string userName = string.Empty;
				if (!EveryplayDictionaryExtensions.TryGetValue<string>(objDict, "UserName", ref userName))
				{
					userName="None";
				}
				int score = Convert.ToInt32(objDict["Score"]);
				int rank = Convert.ToInt32(objDict["Rank"]);

				return new OnlineScoreObj(score, rank, userId, userName, null);
			}else
			{
				// An empty dictionary gives a blank entry with score 0 and rank 0. SortScoreList
				// skips rank 0 when it picks the starting rank.
				return new OnlineScoreObj(0, 0, string.Empty, string.Empty, null);
			}
		}
		void AppendNextRawSore2OnlineScoreObjList(object[] rawScores, ENextScoreDirection direction, ref List<OnlineScoreObj> scoreList)
		{
			OnlineScoreObj [] newScoares = new OnlineScoreObj[rawScores.Length];
			for (var i = 0; i<rawScores.Length; i++)
			{
				newScoares[i] = Obj2OnlineScoreObj(rawScores[i] as Dictionary<string,object>);
			}
			if(direction == ENextScoreDirection.FORWARD)
			{
				// FORWARD entries go before the existing list and BACKWARD entries after it; any
				// other direction adds nothing.
				scoreList.InsertRange(0, newScoares);
			}else if(direction == ENextScoreDirection.BACKWARD)
			{
				scoreList.AddRange(newScoares);
			}
		}

		protected void ClearAndAssignRawScore2OnlineScoreObjList(object[] rawScores, ref List<OnlineScoreObj> scoreList)
		{
			scoreList.Clear();
			for (var i = 0; i<rawScores.Length; i++)
			{
				OnlineScoreObj objScore = Obj2OnlineScoreObj(rawScores[i] as Dictionary<string,object>);
				scoreList.Add(objScore);

			}
		}
		protected void AssignProfilePictureToOnlineScoreObjList(OnlineProfilePictureCollection profilePictures, ref List<OnlineScoreObj> scoreList)
		{
			for(int i0=0, iC = scoreList.Count; i0<iC;++i0)
			{
				// Only entries still lacking a picture are filled, so pictures already set are
				// kept.
				if(scoreList[i0].m_profilePicture == null)
				{
					Texture2D pp;
					if(profilePictures.TryGetProfilePicture(scoreList[i0].m_userID, out pp))
					{
						scoreList[i0] = scoreList[i0].CloneWithNewProfilePicture(pp);
					}
				}
			}
		}


		protected void RequestMissingProfilePictureInScoreObjList(List<OnlineScoreObj> scoreList, OnlineProfilePictureCollection profilePictureCollection)
		{
		}



		protected void OnFinishUpdateScore(AWSElasticReponse res)
		{
			pm_isPublishingScore = false;
			// A set request flag means RequestNewLeaderboard was deferred during the publish, and
			// it is sent now. If the publish failed, the deferred request is dropped and reported
			// as a load failure.
			if(this._isRequestingLeaderboard)
			{
				if(string.IsNullOrEmpty(res.m_error))
				{
					InternalRequestNewLeaderboard(_cacheLocalFriendScore, _cacheTopFriendScore);
				}else
				{
					FBRequestError err = new FBRequestError(res.m_text, "Publish Score Fail", FBRequestError.GetHttpErrorCode());
					_isRequestingLeaderboard = false;
					OnFinishLoadScores(err);
				}
			}
		}

		protected void OnRequestScoresReponsed(AWSElasticReponse res)
		{
			// Responses that arrive after Destroy, or when no request is pending, are ignored.
			if(this.m_isBeingDestroy||this._isRequestingLeaderboard == false)
			{
				return;
			}
			// The flag is cleared before parsing, so OnGotScores may start a new request.
			_isRequestingLeaderboard = false;
			if(string.IsNullOrEmpty(res.m_error))
			{
				var scoreJsonDict = JsonFx.Json.JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;


				OnGotScores(scoreJsonDict);
			}else
			{
				FBRequestError err = new FBRequestError(res.m_error, "AWS:Leaderboard", FBRequestError.GetHttpErrorCode());
				OnFinishLoadScores(err);
			}

		}

		protected abstract void OnGotScores(Dictionary<string, object> scoreJsonDict);

		public void Destroy()
		{
			this.m_isBeingDestroy = true;
			// The shared collection may already be tearing down, in which case its events are not
			// detached here.
			if(_profilePictureCollection.m_isBeingDestroy == false)
			{
				_profilePictureCollection.me_onFinishAllRequest -= OnFinishAllRequestProfilePicture;
				_profilePictureCollection.me_onRequestProfilePictureError -= OnRequestProfileError;
			}
			pm_topScoreList.Clear();
			pm_topScoreList = null;
			// Dropping all subscribers stops late responses from reaching UI that is already torn
			// down.
			me_onLeaderboardFinishLoadScores = null;
		}
	}
}
