/*
 * Supplies score data to WhilePlayRacingRank from the leaderboard manager and the live game
 * information. It caches the leaderboard scores the first time they are ready, finds the entry
 * just above the player's current game score, and decides whether the player has reached rank 1.
 * The lookups read index 0 as the top row and expect scores in descending order.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Fenrivel.Online;
using Fenrivel.Factory;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.WhilePlayHUD
{
    // Basically this helper used to hide score details from WhilePlayRacingRank.
    public class WhilePlayRacingRankScoreHelper
    {
        private IGameInformation _gameInfo = null;
        private OnlineLeaderboardManager _leaderboardManager = null;
        private OnlineProfilePictureCollection _onlinePictureCollection;
        private FacebookManager _facebookManager = null;
        /// <summary>
        /// Fetched once; after caching, later changes on the leaderboard manager are not seen.
        /// </summary>
        private ReadOnlyCollection<OnlineScoreObj> _scores;
        
        public WhilePlayRacingRankScoreHelper(IGameInformation gameInfo, OnlineLeaderboardManager leaderboardManager, FacebookManager facebookManager)
        {
            _gameInfo = gameInfo;
            _leaderboardManager = leaderboardManager;
            _facebookManager = facebookManager;
            
            // The picture collection comes from the factory's leaderboard manager, not from the
            // one passed in.
            _onlinePictureCollection = ApplicationFactory.GetOnlineLeaderboardManager().m_profilePictureCollection;
        }
        
        /// <summary>
        /// Returns null until the manager reports the scores ready.
        /// </summary>
        public ReadOnlyCollection<OnlineScoreObj> GetScore()
        {
            if(_scores == null)
            {
                if(_leaderboardManager.IsScoreReady())
                {
                    _scores = _leaderboardManager.GetCurrentScores();
                }
            }
            
            return _scores;
        }
        
        public int GetCurrentUserScore()
        {
            return (int)_gameInfo.m_score;
        }
        
        public Texture2D GetCurrentLeaderboardUserProfilePicture()
        {
            // With this week's entry, the picture comes from the collection and may be null if
            // none is stored; otherwise the login manager's user picture is used.
            OnlineScoreObj? onlineScoreObj = _leaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);
            if(onlineScoreObj != null)
            {
                Texture2D profilePicture = null;
                _onlinePictureCollection.TryGetProfilePicture(onlineScoreObj.Value.m_userID, out profilePicture);
                return profilePicture;
            }
            else
            {
                return _facebookManager.m_userProfilePicture;
            }           
        }
        
        public bool DoesServerReturnEmptyScores()
        {
            ReadOnlyCollection<OnlineScoreObj> scores = GetScore();
            // Readiness is tested before Count, so the null list returned before scores are ready
            // is never dereferenced.
            return IsScoreReadyToProcess() && scores.Count == 0;
        }
        
        public bool IsUserScoreReachNumberOneRank()
        {
            ReadOnlyCollection<OnlineScoreObj> scores = GetScore();
            // True on an empty board, or when the top row is rank 1 and the player's integer score
            // is at least its score.
            return IsScoreReadyToProcess() && (DoesServerReturnEmptyScores() || 
                                              (scores[0].m_rank == 1 && (int)_gameInfo.m_score >= scores[0].m_score));
        }
        
        public bool IsScoreReadyToProcess()
        {
            return _leaderboardManager.IsScoreReady();
        }
        
        public OnlineScoreObj? GetNextOnlineScoreObj()
        {
            if(IsScoreReadyToProcess())
            {
                ReadOnlyCollection<OnlineScoreObj> scores = GetScore();
                int index = FindNextScoreIndex();
                if(index >= 0)
                {
                    return scores[index];
                }
                else
                {
                    return null;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Walks down from the top to the first entry the player matches or beats and returns the
        /// index just above it. Example with [1000, 800, 500]: a score of 850 stops at i = 1 and
        /// returns 0, 1200 returns −1 because nothing is above, and 100 returns 2, the lowest
        /// entry. An empty list returns −1.
        /// </summary>
        private int FindNextScoreIndex()
        {
            if(IsScoreReadyToProcess())
            {
                ReadOnlyCollection<OnlineScoreObj> scores = GetScore();
                for(int i = 0; i < scores.Count; ++i)
                {
                    if((int)_gameInfo.m_score >= scores[i].m_score)
                    {
                        return i - 1;
                    }
                }
                
                return scores.Count - 1;
            }
            
            return -1;
        }
    }
}
