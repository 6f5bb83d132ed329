using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// The in-run menu that the pause button opens: shown while the game is paused by the menu, its
    /// buttons resume (the game counts down again), restart or quit the run.
    /// </summary>
    public class PauseMenuPanel : EventMonoBehavior
    {
        public GameObject m_menu;
        public ButtonCallBack m_resumeButton;
        public ButtonCallBack m_restartButton;
        public ButtonCallBack m_quitButton;

        private IGameInformation _gameInfo;

        private void Start()
        {
            InitializeEventClient();
            m_resumeButton.m_OnClick += () => SendEvent(EMTBEventType.GAME_RESUME_FROM_PAUSE);
            m_restartButton.m_OnClick += () => SendEvent(EMTBEventType.GAME_RESET);
            m_quitButton.m_OnClick += () => SendEvent(EMTBEventType.GAME_QUIT_REQUEST);
        }

        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void Update()
        {
            bool show = _gameInfo != null && _gameInfo.m_isPausedByInGameMenu && _gameInfo.m_gameManagerState != GameManager.EState.END;
            if (m_menu.activeSelf != show)
            {
                m_menu.SetActive(show);
            }
        }
    }
}
