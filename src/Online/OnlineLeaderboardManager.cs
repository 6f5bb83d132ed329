/*
 * Owns four leaderboards that share one profile-picture collection and one game login. Friends
 * leaderboards cover this week and last week, and global leaderboards cover this month and last
 * month. The active ELeaderboardType picks which pair the getters, refresh logic and ready
 * notification use. Initialize must run before the other public methods, since they use the boards
 * it creates. Refreshes are throttled by per-type timestamps. Posting a new best score resets the
 * timestamp, and resuming the app or loading the main menu can start a refresh.
 */
using UnityEngine;
using System;
using System.Collections.ObjectModel;
using JsonFx.Json;
using Fenrivel;
using Fenrivel.Scene;
using Fenrivel.Facebook;
using Fenrivel.AWS;
using Fenrivel.Online;


namespace Fenrivel.Online
{
	public class OnlineLeaderboardManager : MonoBehaviour
	{
		private ELeaderboardType _leaderboardType;
		public ELeaderboardType m_leaderboardType { get { return _leaderboardType; } }
		/// <summary>
		/// Raised each time both boards of the active type report ready, which can happen more than
		/// once per refresh.
		/// </summary>
		public Action me_onBothLeaderboardReady;
		public Action<ELeaderboardType> me_leaderboardTypeChanged;
		private bool _isInitialize;
		private OnlineLeaderboard _lastWeekLeaderboard;
		private OnlineLeaderboard _currentWeekLeaderboard;
		private OnlineLeaderboard _currentGlobalMonthlyLeaderboard;
		private OnlineLeaderboard _lastGlobalMonthlyLeaderboard;
		private OnlineProfilePictureCollection _profilePictureCollection;
		public OnlineProfilePictureCollection m_profilePictureCollection { get { return _profilePictureCollection; } }
		private GameOnlineManager _gameOnlineManager;
		private AWSElasticBeanStalk _awsElaticBeanStalk;

		/// <summary>
		/// Time of the last weekly or monthly refresh; DateTime.MinValue forces the next Refresh
		/// through the throttle.
		/// </summary>
		private DateTime _timeStampRefreshForWeekly;
		private DateTime _timeStampRefreshForMonthly;
		private DateTime _timeStampRefreshForEvent;
		private DateTime _timeStampPause;

		private string _cachUserID;

		private void Awake()
		{
			_isInitialize = false;
			_cachUserID = null;
			_leaderboardType = ELeaderboardType.FB_WEEKLY;
		}

		private void OnDestroy()
		{
			if(_lastWeekLeaderboard != null)
			{
				// Boards are destroyed before the shared collection, so each board can still
				// detach from a live collection.
				_lastWeekLeaderboard.Destroy();
				_lastWeekLeaderboard.me_onLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			if(_currentWeekLeaderboard != null)
			{
				_currentWeekLeaderboard.Destroy();
				_currentWeekLeaderboard.me_onLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			if(_currentGlobalMonthlyLeaderboard != null)
			{
				_currentGlobalMonthlyLeaderboard.Destroy();
				_currentGlobalMonthlyLeaderboard.me_onLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			if(_lastGlobalMonthlyLeaderboard != null)
			{
				_lastGlobalMonthlyLeaderboard.Destroy();
				_lastGlobalMonthlyLeaderboard.me_onLeaderboardFinishLoadScores -= OnLeaderboardReady;
			}
			if(_profilePictureCollection != null)
			{
				_profilePictureCollection.Destroy();
			}
			if(_gameOnlineManager != null)
			{
				_gameOnlineManager.me_onFinishedGameLogIn -= OnFinishedGameLogIn;
			}
			me_onBothLeaderboardReady = null;
		}

		private void OnApplicationPause(bool pause)
		{

			if(pause == false)
			{
				// Refresh is skipped on resume while in the main menu scene. Elsewhere it needs a
				// pause longer than 60 seconds, and Refresh's own 300-second throttle still
				// applies.
				if( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != SceneCollection.NewMainMenuScene)
				{
					if((DateTime.UtcNow - _timeStampPause).TotalSeconds > 60)
					{
						Refresh();
					}
				}
			}
			if(pause)
			{
				// The pause time is recorded after the resume check, so a resume is measured
				// against the latest pause.
				_timeStampPause = DateTime.UtcNow;
			}
		}

		private void OnLevelWasLoaded(int levelIndex)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneCollection.NewMainMenuScene)
			{
				// Only the weekly timestamp is checked here, even when the monthly type is active.
				// Refresh then checks the timestamp of the active type.
				if ((DateTime.UtcNow - _timeStampRefreshForWeekly).TotalSeconds > 300)
				{
					Refresh();
				}
			}
		}

		public void ChangeToLeaderboardType(ELeaderboardType leaderboardType)
		{
			_leaderboardType = leaderboardType;
			if(me_leaderboardTypeChanged != null)
			{
				me_leaderboardTypeChanged(leaderboardType);
			}
			// Refresh may do nothing if the new type's boards were refreshed within the last 300
			// seconds.
			Refresh();
		}


		public int GetFriendCount()
		{
			// Always reads the friends board for this week, whatever the active type.
			return _currentWeekLeaderboard.GetFriendCount();
		}


		private OnlineLeaderboard GetLeaderboard(ELeaderboardTimestamp timestamp)
		{
			if(timestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				return _currentWeekLeaderboard;
			}
			else if(timestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return _lastWeekLeaderboard;
			}
			else if(timestamp == ELeaderboardTimestamp.GLOBAL_LAST_MONTH)
			{
				return _lastGlobalMonthlyLeaderboard;
			}
			else if(timestamp == ELeaderboardTimestamp.GLOBAL_THIS_MONTH)
			{
				return _currentGlobalMonthlyLeaderboard;
			}
			// Returns null for any other timestamp, and the callers below use the result without
			// checking it.
			return null;
		}

		public OnlineScoreObj? GetCurrentUserScore(ELeaderboardTimestamp timestamp)
		{
			OnlineLeaderboard leaderboard = GetLeaderboard(timestamp);
			return leaderboard.m_currentUserOnlineScoreObj;
		}

		public OnlineScoreObj? GetPreviousUserScore(ELeaderboardTimestamp timestamp)
		{
			OnlineLeaderboard leaderboard = GetLeaderboard(timestamp);
			return leaderboard.m_previousUserOnlineScoreObj;
		}

		public bool IsRequesting(ELeaderboardTimestamp timestamp)
		{
			OnlineLeaderboard leaderboard = GetLeaderboard(timestamp);
			return leaderboard.m_isRequesting;
		}

		public bool IsScoreReady()
		{
			if(_leaderboardType == ELeaderboardType.FB_WEEKLY)
			{
				// Any type other than FB_WEEKLY uses the global monthly pair.
				return GetLeaderboard(ELeaderboardTimestamp.LAST_WEEK).m_isScoresReady && GetLeaderboard(ELeaderboardTimestamp.THIS_WEEK).m_isScoresReady;
			}else
			{
				return GetLeaderboard(ELeaderboardTimestamp.GLOBAL_LAST_MONTH).m_isScoresReady && GetLeaderboard(ELeaderboardTimestamp.GLOBAL_THIS_MONTH).m_isScoresReady;
			}
		}
		public ReadOnlyCollection<OnlineScoreObj> GetPreviousScores()
		{
			ELeaderboardTimestamp timestamp = (m_leaderboardType==ELeaderboardType.FB_WEEKLY) ? ELeaderboardTimestamp.LAST_WEEK : ELeaderboardTimestamp.GLOBAL_LAST_MONTH;
			OnlineLeaderboard leaderboard = GetLeaderboard(timestamp);
			if(leaderboard.m_isScoresReady)
			{
				return leaderboard.GetTopScore();
			}
			return null;
		}
		public ReadOnlyCollection<OnlineScoreObj> GetCurrentScores()
		{
			ELeaderboardTimestamp timestamp = (m_leaderboardType==ELeaderboardType.FB_WEEKLY) ? ELeaderboardTimestamp.THIS_WEEK : ELeaderboardTimestamp.GLOBAL_THIS_MONTH;
			OnlineLeaderboard leaderboard = GetLeaderboard(timestamp);
			if(leaderboard.m_isScoresReady)
			{
				return leaderboard.GetTopScore();
			}
			return null;
		}

		public void UpdateScore(int newScore)
		{
			// Both current boards receive the score whatever the active type. Each accepting board
			// resets its timestamp so the next Refresh is not throttled.
			if (_currentWeekLeaderboard.UpdateAndPublishIfUserNewTopScoreIsHigher(newScore))
			{
				_timeStampRefreshForWeekly = DateTime.MinValue;
			}
			if(_currentGlobalMonthlyLeaderboard.UpdateAndPublishIfUserNewTopScoreIsHigher(newScore))
			{
				_timeStampRefreshForMonthly = DateTime.MinValue;
			}
		}

		bool ShouldRefresh(DateTime timestamp, int seconds = 300)
		{
			// The comparison is strict, so a refresh exactly 300 seconds ago still counts as too
			// recent.
			return (DateTime.UtcNow - timestamp).TotalSeconds > seconds;
		}

		public void RefreshIfLastRefreshTimeAgo(int second)
		{
			// Both this check and the 300-second check inside Refresh must pass. For example, with
			// second = 60 and a refresh 120 seconds ago, this check passes but Refresh returns
			// without doing anything.
			if(_leaderboardType == ELeaderboardType.FB_WEEKLY && ShouldRefresh(_timeStampRefreshForWeekly,second))
			{
				Refresh();
			}else if(_leaderboardType == ELeaderboardType.GB_MONTHLY && ShouldRefresh(_timeStampRefreshForMonthly,second))
			{
				Refresh();
			}

		}

		public void Refresh()
		{
			if(_leaderboardType == ELeaderboardType.FB_WEEKLY)
			{
				if(_currentWeekLeaderboard != null && _lastWeekLeaderboard != null
					&& _gameOnlineManager.m_logInCompleted 
					&& ShouldRefresh(_timeStampRefreshForWeekly)
				)
				{		
					// The timestamp is set before the requests, so repeated calls within 300
					// seconds cannot send the same requests again.
					_timeStampRefreshForWeekly = DateTime.UtcNow;

					if(_currentWeekLeaderboard.m_isRequesting == false)
					{
						// int.MaxValue asks for the whole current board.
						_currentWeekLeaderboard.RequestNewLeaderboard(int.MaxValue);
					}

					// The previous period is fetched once, then kept for as long as it stays
					// ready. Only a failed or first load requests it again, with a smaller top
					// count.
					if(_lastWeekLeaderboard.m_isRequesting == false && _lastWeekLeaderboard.m_isScoresReady==false)
					{
						_lastWeekLeaderboard.RequestNewLeaderboard(5);
					}

					_cachUserID = _gameOnlineManager.m_gameUserID;
				}
			}else if(_leaderboardType == ELeaderboardType.GB_MONTHLY)
			{
				if(_currentGlobalMonthlyLeaderboard != null && _lastGlobalMonthlyLeaderboard != null
					&& _gameOnlineManager.m_logInCompleted 
					&& ShouldRefresh(_timeStampRefreshForMonthly)
				)
				{		
					_timeStampRefreshForMonthly = DateTime.UtcNow;

					if(_currentGlobalMonthlyLeaderboard.m_isRequesting == false)
					{
						_currentGlobalMonthlyLeaderboard.RequestNewLeaderboard(int.MaxValue);
					}

					if(_lastGlobalMonthlyLeaderboard.m_isRequesting == false && _lastGlobalMonthlyLeaderboard.m_isScoresReady==false)
					{
						_lastGlobalMonthlyLeaderboard.RequestNewLeaderboard(100);
					}

					_cachUserID = _gameOnlineManager.m_gameUserID;

				}
			}
		}

		public void Initialize(GameOnlineManager gameOnlineManager, AWSElasticBeanStalk awsElasticBeanstalk)
		{
			// Later calls are ignored, so the boards and the collection are created only once.
			if(_isInitialize == false)
			{
				_isInitialize = true;
				_gameOnlineManager = gameOnlineManager;
				_awsElaticBeanStalk = awsElasticBeanstalk;
				_profilePictureCollection = new OnlineProfilePictureCollection(gameOnlineManager);
				_lastWeekLeaderboard 				= new FBOnlineLeaderboard(gameOnlineManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.LAST_WEEK);
				_currentWeekLeaderboard 			= new FBOnlineLeaderboard(gameOnlineManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.THIS_WEEK);
				_lastGlobalMonthlyLeaderboard		= new GlobalOnlineLeaderboard(gameOnlineManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.GLOBAL_LAST_MONTH);
				_currentGlobalMonthlyLeaderboard 	= new GlobalOnlineLeaderboard(gameOnlineManager, awsElasticBeanstalk, _profilePictureCollection, ELeaderboardTimestamp.GLOBAL_THIS_MONTH);
				// If the login is not finished, the first Refresh waits for the login event
				// instead.
				if(_gameOnlineManager.m_logInCompleted)
				{
					Refresh();
				}else
				{
					_gameOnlineManager.me_onFinishedGameLogIn += OnFinishedGameLogIn;
				}
				_timeStampPause = DateTime.MinValue;
				_timeStampRefreshForWeekly 			= DateTime.MinValue;
				_timeStampRefreshForMonthly 		= DateTime.MinValue;

				_lastWeekLeaderboard.me_onLeaderboardFinishLoadScores += OnLeaderboardReady;
				_currentWeekLeaderboard.me_onLeaderboardFinishLoadScores += OnLeaderboardReady;
				_lastGlobalMonthlyLeaderboard.me_onLeaderboardFinishLoadScores += OnLeaderboardReady;
				_currentGlobalMonthlyLeaderboard.me_onLeaderboardFinishLoadScores += OnLeaderboardReady;
			}
		}
		
		private void OnLeaderboardReady(bool hasError, OnlineLeaderboard leaderboard)
		{
			// Errors are only logged; the ready check below still runs.
			if(hasError)
			{

				UnityEngine.Debug.Log(string.Format("There is error in leaderboard:{0}, error:{1}.", leaderboard.m_leaderboardTimestamp, "Error")) ;
			}
			if(_leaderboardType == ELeaderboardType.FB_WEEKLY)
			{
				// Both boards of the active pair are checked, whichever board raised the event.
				if(_lastWeekLeaderboard.m_isScoresReady && _currentWeekLeaderboard.m_isScoresReady)
				{
					if(me_onBothLeaderboardReady != null)
					{
						me_onBothLeaderboardReady();
					}
				}
			}
			else if(_leaderboardType == ELeaderboardType.GB_MONTHLY)
			{
				if(_lastGlobalMonthlyLeaderboard.m_isScoresReady && _currentGlobalMonthlyLeaderboard.m_isScoresReady)
				{
					if(me_onBothLeaderboardReady != null)
					{
						me_onBothLeaderboardReady();
					}
				}	
			}
		}

		private void OnFinishedGameLogIn()
		{
			Refresh();
		}
	}
}
