/*
 * Switches a panel between a message label and a grid of leaderboard rows, driven by the online
 * manager's login state and the leaderboard's load-finished callback. SetFacebook supplies both
 * objects and subscribes to that callback, and OnDestroy removes the subscription. OnEnable reads
 * the online manager, so SetFacebook has to run before the panel is first enabled. When a load
 * finishes while the player is logged in and the panel is active in the hierarchy, the grid is
 * shown and each row is filled from the score list or hidden.
 */
using Fenrivel.Online;
using Fenrivel.Events;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class OnlineLeaderboardHUD : EventMonoBehavior
    {
        public UILabel m_message;

        public GameObject m_scoreGrid;
        public FacebookLeaderboardRowHUD[] m_leaderboardRowHUDs;

        private OnlineLeaderboard _onlineLeaderboard;
        private GameOnlineManager _gameOnlineManager;

        public void Initialize()
        {
            ShowLeaderboard();

            InitializeEventClient();
            // The handler registered for AFTER_PUBLISH_SCORE takes no action.
            RegisterCallBackForEvent(new OnEventWithNoArgument(this.OnAfterPublishScore), EMTBEventType.AFTER_PUBLISH_SCORE);
        }

        /// <summary>
        /// This method and ShowMessage keep exactly one of the message and the grid visible at a
        /// time.
        /// </summary>
        private void ShowLeaderboard()
        {
            m_message.gameObject.SetActive(false);
            m_scoreGrid.SetActive(true);
        }

        private void ShowMessage(string message)
        {
            m_message.gameObject.SetActive(true);
            m_scoreGrid.SetActive(false);
            m_message.text = message;
        }

        private void OnAfterPublishScore()
        {
        }

        /// <summary>
        /// Each time the panel becomes active it falls back to a message if the player is not
        /// logged in or scores are not ready; otherwise the grid stays as it was.
        /// </summary>
        void OnEnable()
        {
            if (!_gameOnlineManager.m_logInCompleted)
            {
                ShowMessage("You need to login to see the facebook leaderboard.");
            }
            else if(!_gameOnlineManager.IsScoresReady())
            {
                ShowMessage("Load Leaderboard");
            }
        }

        public void SetFacebook(GameOnlineManager gameOnlineManager, OnlineLeaderboard onlineLeaderboard)
        {
            _gameOnlineManager = gameOnlineManager;
            _onlineLeaderboard = onlineLeaderboard;
            _onlineLeaderboard.me_onLeaderboardFinishLoadScores += OnFinishLoadOnlineLeaderboard;
            if (!_gameOnlineManager.m_logInCompleted)
            {
                ShowMessage("You need to login\nto see the friends' leaderboard.");
            }
            else
            {
                ShowLeaderboard();
            }
        }

        /// <summary>
        /// Unsubscribes the handler added in SetFacebook so the leaderboard no longer calls into a
        /// destroyed component.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            _onlineLeaderboard.me_onLeaderboardFinishLoadScores -= OnFinishLoadOnlineLeaderboard;
        }

        private OnlineScoreObj[] GetFBScores(int count, OnlineLeaderboard onlineLeaderboard)
        {
            return null;
        }

        private void OnFinishLoadOnlineLeaderboard(bool hasError, OnlineLeaderboard onlineLeaderboard)
        {
            // Loads that finish while logged out or while the panel is inactive change nothing;
            // OnEnable picks the message the next time the panel is shown.
            if (_gameOnlineManager.m_logInCompleted && gameObject.activeInHierarchy)
            {
                if (hasError)
                {
                    ShowMessage("Has Error asdfasdfasdf");
                }
                else
                {
                    Debug.Log("Show leaderboard.");
                    ShowLeaderboard();

                    OnlineScoreObj[] scores = GetFBScores(m_leaderboardRowHUDs.Length, onlineLeaderboard);

                    // Row i shows score i. Rows past the end of the list, or all rows when the
                    // list is null, are hidden: with four rows and two scores, rows 0 and 1 are
                    // filled and rows 2 and 3 are hidden.
                    for (int i = 0; i < m_leaderboardRowHUDs.Length; ++i)
                    {
                        if (scores != null && i < scores.Length)
                        {
                            OnlineScoreObj score = scores[i];
                            m_leaderboardRowHUDs[i].gameObject.SetActive(true);
                            m_leaderboardRowHUDs[i].SetHUDInfo(score.m_profilePicture, score.m_score, score.m_rank, score.m_userName);
                        }
                        else
                        {
                            m_leaderboardRowHUDs[i].gameObject.SetActive(false);
                        }
                    }
                }

            }
        }
    }

}
