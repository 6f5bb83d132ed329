using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Brooster;
using Fenrivel.Factory;
using Fenrivel.Online;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// The in-run HUD on the object named "HUDManager": GameManager hands it the run, and it sets
    /// up the panels, runs the start and resume countdown, opens the trick input when a trick
    /// event begins, shows the booster buttons and passes the first finger to the trick button
    /// panel when the scene has one.
    /// </summary>
    public class HUDManager : MonoBehaviour
    {
        public CountDownPanel m_countDownPanel;
        public ScoreboardPanel m_scoreboardPanel;
        public NutsPanel m_nutsPanel;
        public LocalPlayerScorePanel m_localPlayerScorePanel;
        public PausePanel m_pausePanel;
        public PauseMenuPanel m_pauseMenuPanel;
        public RetryPanel m_retryPanel;
        public WhilePlayBroosterButtonPanels m_broosterButtonPanels;
        public WhilePlayRacingRank m_racingRank;
        public GestureHUD m_gestureHUD;
        public TrickButtonPanel m_trickButtonPanel;
        public List<GameObject> m_trickPrefabs;

        private IGameInformation _gameInfo;
        private GameOnlineManager _gameOnlineManager;
        private OnlineLeaderboardManager _leaderboardManager;

        public void SetHudInformation(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        public void SetGameOnlineManager(GameOnlineManager gameOnlineManager, OnlineLeaderboardManager leaderboardManager)
        {
            _gameOnlineManager = gameOnlineManager;
            _leaderboardManager = leaderboardManager;
        }

        public void Initialize()
        {
            m_scoreboardPanel.SetGameInfo(_gameInfo);
            m_nutsPanel.SetGameInfo(_gameInfo);
            m_pausePanel.SetGameInfo(_gameInfo);
            m_pauseMenuPanel.SetGameInfo(_gameInfo);
            m_retryPanel.SetGameInformation(_gameInfo);
            m_localPlayerScorePanel.Initialize(_gameInfo, _gameOnlineManager);
            m_racingRank.Initialize(_gameInfo, ApplicationFactory.GetFacebookManager(), _leaderboardManager);
            if (m_trickButtonPanel != null)
            {
                m_trickButtonPanel.SetPlayer(GameSceneFactory.GetPlayer());
                m_trickButtonPanel.m_trickPrefabs = m_trickPrefabs;
            }
            Reset();
        }

        public void Reset()
        {
            m_racingRank.Reset();
            m_retryPanel.EndCountDown();
            m_broosterButtonPanels.gameObject.SetActive(false);
            m_gestureHUD.HideHUD();
        }

        /// <summary>
        /// The finish sprite ("go") shows only when showFinishSprite is set.
        /// </summary>
        public void StartGameStartCountDown(float countDownTime, bool showFinishSprite)
        {
            m_countDownPanel.StartCountDown(countDownTime);
            m_countDownPanel.m_showFinishCountDownSprite = showFinishSprite;
        }

        public bool IsCountDownStartGameFinished()
        {
            return m_countDownPanel.IsCountDownFinished();
        }

        public void EndRetryCountDown()
        {
            m_retryPanel.EndCountDown();
        }

        public void ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType broosterType)
        {
            m_broosterButtonPanels.ShowBroosterButton(broosterType);
        }

        /// <summary>
        /// During the tutorial the gesture HUD shows the tutorial's next trick with its help panel;
        /// otherwise it picks the tricks itself.
        /// </summary>
        public void OnTrickStart()
        {
            TutorialManager tutorialManager = _gameInfo.m_tutorialManager;
            if (tutorialManager != null && tutorialManager.m_isPlayingTutorial)
            {
                m_gestureHUD.ShowHUD(tutorialManager.GetNextTutorialTrick());
                m_gestureHUD.ShowTutorial();
            }
            else
            {
                m_gestureHUD.ShowHUD();
            }
            if (m_trickButtonPanel != null)
            {
                m_trickButtonPanel.OnTrickStart();
            }
        }

        public void OnFirstTouchPressed(Vector3 screenPosition)
        {
            OnFirstTouchDragged(screenPosition);
        }

        public void OnFirstTouchDragged(Vector3 screenPosition)
        {
            if (m_trickButtonPanel != null)
            {
                m_trickButtonPanel.OnLeftFingerDrag(NGUITools.FindCameraForLayer(gameObject.layer).ScreenToWorldPoint(screenPosition));
            }
        }

        public void OnFirstTouchReleased()
        {
            if (m_trickButtonPanel != null)
            {
                m_trickButtonPanel.OnLeftFingerReleased();
            }
        }
    }
}
