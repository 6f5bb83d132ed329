/*
 * Keeps the coin label in step with the game's coin count. It starts at "0", returns to "0" on
 * GAME_RESET, and while the game state is RUN copies the count into the label every frame.
 */
using UnityEngine;

using Fenrivel;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    // Handle adding coins
    public class NutsPanel : EventMonoBehavior
    {
        public UILabel m_coinNumberLabel;

        private IGameInformation _gameInfo;

        void Start()
        {
            InitializeEventClient();

            RegisterCallBackForEvent(OnReset, EMTBEventType.GAME_RESET);

            InitializeLabel();
        }

        private void InitializeLabel()
        {
            m_coinNumberLabel.text = "0";
        }

        /// <summary>
        /// Until this is called, Update does nothing.
        /// </summary>
        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void OnReset()
        {
            m_coinNumberLabel.text = "0";
        }

        void Update()
        {
            if (_gameInfo == null)
            {
                return;
            }

            // Outside RUN the label keeps its last value, so a paused or ended game still shows
            // its last count.
            if (_gameInfo.m_gameManagerState == GameManager.EState.RUN)
            {
                m_coinNumberLabel.text = _gameInfo.m_coinCount.ToString();
            }
        }
    }

}
