/*
 * Runs a per-frame state machine that starts and removes an auto player through the controller,
 * labelled with one online leaderboard entry at a time. Initialize must come before Update. Update
 * copies the leaderboard scores once into a reversed list, then cycles: wait a random 10 to 20
 * seconds, scan for an entry whose score lies just ahead of the player's, run the auto player
 * until the player's score reaches that entry, and wait again. _currentIndexScore carries the scan
 * position between cycles, and ES_DONE is final once the player's score reaches the list's last
 * entry.
 */
using Fenrivel.Facebook;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Online;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using System.Linq;
using Fenrivel.Factory;

namespace Fenrivel
{
    public class AutoPlayerManager
    {
        public enum EState
        {
            ES_INITIALIZING,
            ES_NO_AUTOPLAYER,
            ES_AUTOPLAYER_RUN,
            ES_WAIT,
            ES_DONE
        }

        /// <summary>
        /// These bound the random pause before each scan, in seconds; the float overload of
        /// Random.Range can return either bound.
        /// </summary>
        static float MIN_WAIT_TIME = 10.0f;
        static float MAX_WAIT_TIME = 20.0f;

        /// <summary>
        /// Score of 60 score items; the start window in ES_NO_AUTOPLAYER is measured in fractions
        /// of it, so an item value of 10 gives 600.
        /// </summary>
        private int _5SecondsScoreValue
        {
            get { return _gameInformation.m_scoreItemScoreValue * 60; }
        }

        private EState _state;
        private List<OnlineScoreObj> _onlineScoreObjList = new List<OnlineScoreObj>();

        private IGameInformation _gameInformation;
        /// <summary>
        /// Set just before entering ES_AUTOPLAYER_RUN, which reads .Value directly.
        /// </summary>
        private OnlineScoreObj? _nextScoreTarget;
        /// <summary>
        /// The next scan starts at this index, so entries before the last chosen one are not picked
        /// again.
        /// </summary>
        private Int32 _currentIndexScore;
        private IAutoPlayerController _autoPlayerController;
        private float _waitTimeLeft;
        private WhilePlayRacingRankScoreHelper _racingScoreHelper;
        private OnlineLeaderboardManager _leaderboardManager;
        private OnlineProfilePictureCollection _onlinePictureCollection;

        public AutoPlayerManager()
        {
            _currentIndexScore = 0;                       
        }

        public void Initialize(IGameInformation gameInformation,IAutoPlayerController autoPlayerController, OnlineLeaderboardManager leaderboardManager, FacebookManager fbManager)
        {
            _gameInformation = gameInformation;            
            _autoPlayerController = autoPlayerController;
            _racingScoreHelper = new WhilePlayRacingRankScoreHelper(_gameInformation, leaderboardManager, fbManager);

            _leaderboardManager = leaderboardManager;
            
            _state = EState.ES_INITIALIZING;

            // The picture collection comes from the factory's leaderboard manager, not from the
            // leaderboardManager argument.
            _onlinePictureCollection = Fenrivel.Factory.ApplicationFactory.GetOnlineLeaderboardManager().m_profilePictureCollection;
        }

        public EState GetState()
        {
            return _state;
        }

        public Int32 GetNextScore()
        {
            return _nextScoreTarget.HasValue ? _nextScoreTarget.Value.m_score : 0;
        }     
        
        private void StartWait(float seconds)
        {
            _state = EState.ES_WAIT;
            _waitTimeLeft = seconds;
        }

        public void Update()
        {
            switch (_state)
            {
                case EState.ES_INITIALIZING:
                    {
                        // Stays in this state, retrying every frame, until the manager exists and
                        // returns at least one score. The list is filled only on the frame that
                        // leaves this state, so entries are never added twice.
                        ReadOnlyCollection<OnlineScoreObj> onlineScoreObjs = _leaderboardManager != null ? _leaderboardManager.GetCurrentScores() : null;

                        if (onlineScoreObjs != null && onlineScoreObjs.Count > 0)
                        {
                            // Copied back to front, so the collection's first entry ends up last
                            // in the list, which is the entry the ES_DONE check compares against.
                            for (int scoreIndex = (onlineScoreObjs.Count - 1); scoreIndex >= 0; --scoreIndex)
                            {
                                _onlineScoreObjList.Add(onlineScoreObjs[scoreIndex]);
                            }

                            StartWait(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
                        }
                    }
                    break;

                case EState.ES_NO_AUTOPLAYER:
                    {
                        if (_onlineScoreObjList.Count == 0 || (int)_gameInformation.m_score >= _onlineScoreObjList.Last<OnlineScoreObj>().m_score)
                        {
                            _state = EState.ES_DONE;
                        }
                        else
                        {
                            for (int scoreIndex = _currentIndexScore; scoreIndex < _onlineScoreObjList.Count; ++scoreIndex)
                            {
                                // Starts at the first entry where the score lies between 1.25 S
                                // and 0.5 S below it, S being _5SecondsScoreValue. With S = 600
                                // and an entry of 5000 the window is [4250, 4700), so a score of
                                // 4300 picks it and 4800 does not.
                                if ((int)_gameInformation.m_score >= _onlineScoreObjList[scoreIndex].m_score - 1.25f * _5SecondsScoreValue
                                    && (int)_gameInformation.m_score < _onlineScoreObjList[scoreIndex].m_score - _5SecondsScoreValue * 0.5f)
                                {
                                    //START AUTOPLAYER
                                    _currentIndexScore = scoreIndex;
                                    _nextScoreTarget = _onlineScoreObjList[scoreIndex];
                                    Texture2D playerPicture = null;
                                    _onlinePictureCollection.TryGetProfilePicture(_onlineScoreObjList[scoreIndex].m_userID, out playerPicture);
                                    _autoPlayerController.SetAutoPlayerUserID(_onlineScoreObjList[scoreIndex].m_userID, playerPicture);
                                    _autoPlayerController.StartAutoPlayer();
                                    _state = EState.ES_AUTOPLAYER_RUN;
                                    break;
                                }

                            }

                        }
                    }
                    break;

                case EState.ES_AUTOPLAYER_RUN:
                    {
                        // Once the player's score reaches the target, the auto player is removed
                        // and another random pause begins.
                        if ((int)_gameInformation.m_score >= _nextScoreTarget.Value.m_score)
                        {
                            //STOP AUTOPLAYER
                            _autoPlayerController.RemoveAutoPlayer(false);
                            StartWait(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
                        }
                    }
                    break;

                case EState.ES_WAIT:
                    {
                        _waitTimeLeft -= Time.deltaTime;
                        if (_waitTimeLeft <= 0.0f)
                        {
                            _state = EState.ES_NO_AUTOPLAYER;
                        }
                    }
                    break;

                case EState.ES_DONE:
                    {

                    }
                    break;
            }
        }
    }
}
