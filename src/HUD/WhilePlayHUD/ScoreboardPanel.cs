/*
 * Mirrors the coin count and the travelled distance into three labels while the game state is RUN,
 * and sets them back to zero on GAME_RESET. The distance is rounded to two decimals and split into
 * a whole part and a two-digit fraction, each shown in its own label.
 */
using UnityEngine;

using Fenrivel;
using Fenrivel.Events;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class ScoreboardPanel : EventMonoBehavior
    {
        public UILabel m_coinNumberLabel;
        public UILabel m_distantNumberLabel;
        public UILabel m_distantFracNumberLabel;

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
            m_distantNumberLabel.text = "0";
            m_distantFracNumberLabel.text = "00";
        }

        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        private void OnReset()
        {
            m_coinNumberLabel.text = "0";
            m_distantNumberLabel.text = "0";
            m_distantFracNumberLabel.text = "00";
        }

        void Update()
        {
            if (_gameInfo == null)
            {
                return;
            }

            if (_gameInfo.m_gameManagerState == GameManager.EState.RUN)
            {
                m_coinNumberLabel.text = _gameInfo.m_coinCount.ToString();

                // Rounds to hundredths, then splits: 12.254 becomes 12.25, giving 12 in the whole
                // label and 25 in the fraction label.
                float totalRoundDecimalDistance = Mathf.Round(_gameInfo.m_totalDistance * 100) * 0.01f;
                int totalDistance = (int)totalRoundDecimalDistance;
                int totalDeciDistance = (int)((totalRoundDecimalDistance - totalDistance) * 100);
                
                m_distantNumberLabel.text = totalDistance.ToString();
                // The "00" format pads single digits, so a fraction of 5 shows as "05".
                m_distantFracNumberLabel.text = totalDeciDistance.ToString("00");
            }
        }
    }

}
