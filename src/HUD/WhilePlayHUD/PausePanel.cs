/*
 * Turns a release of the pause button into a GAME_PAUSE event, sent only while the game state is
 * RUN or PAUSE.
 */
using UnityEngine;

using Fenrivel;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class PausePanel : EventMonoBehavior
    {
        public ButtonCallBack m_pauseButton;

        IGameInformation _gameInfo;

        /// <summary>
        /// The press handler and the event client are set up only when the button is assigned.
        /// </summary>
        void Start()
        {
            if (m_pauseButton != null)
            {
                m_pauseButton.m_OnPress = OnPressed;

                InitializeEventClient();
            }
            else
            {
                Debug.LogWarning("Missing pause button");
            }
        }

        /// <summary>
        /// Must be called before the first press, since the handler reads the game state from it.
        /// </summary>
        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        void OnPressed(bool isPressed)
        {
            // The event goes out on release, not on press, so a full press-and-release sends one
            // event.
            if (!isPressed)
            {
                if (_gameInfo.m_gameManagerState == GameManager.EState.RUN || _gameInfo.m_gameManagerState == GameManager.EState.PAUSE)
                {
                    SendEvent(Events.EMTBEventType.GAME_PAUSE);
                }
            }
        }
    }

}
