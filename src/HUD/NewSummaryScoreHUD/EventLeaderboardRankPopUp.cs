/*
 * A popup that shows the player's name and leaderboard rank and hides when its close button is
 * clicked.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
    public class EventLeaderboardRankPopUp : Popup
    {
        [SerializeField]
        private UILabel _playerNameLabel;

        [SerializeField]
        private UILabel _rankLabel;

        [SerializeField]
        ButtonCallBack m_closeButton;

        protected override void OnInitialize()
        {
            m_closeButton.m_OnClick += OnCloseButtonPress;
        }

        void OnCloseButtonPress()
        {
            Hide();
        }

        public void SetRankInfo(string playerName, int rankNumber)
        {
            _playerNameLabel.text = playerName;
            // A rank of 7 is shown as "You're At Rank #7".
            _rankLabel.text = string.Format("You're At Rank #{0}",rankNumber);
        }

        
    }
}
