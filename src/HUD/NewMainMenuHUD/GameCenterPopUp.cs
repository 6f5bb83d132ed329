/*
 * Popup with back, achievement and leaderboard buttons. Each button hides the popup, and the
 * achievement and leaderboard buttons then open the matching view through the game service manager
 * obtained from the factory.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.GameService;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class GameCenterPopUp : Popup
    {
        [SerializeField]
        ButtonCallBack _backButtonCallback;
        [SerializeField]
        ButtonCallBack _achievementButtonCallback;
        [SerializeField]
        ButtonCallBack _leaderboardButtonCallback;

        protected override void OnInitialize()
        {
            _backButtonCallback.m_OnClick += OnBackButtonClicked;
            _achievementButtonCallback.m_OnClick += OnAchievemntButtonClicked;
            _leaderboardButtonCallback.m_OnClick += OnLeaderboardButtonClicked;
        }

        /// <summary>
        /// The body is empty, so any setting arguments are ignored.
        /// </summary>
        public override void Setting(params object[] setting)
        {
        }

        private void OnBackButtonClicked()
        {
            Hide();
        }

        private void OnLeaderboardButtonClicked()
        {
            // Hides this popup before handing off to the external leaderboard view.
            Hide();
            GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
            gameServiceManager.OpenLeaderboard();
        }

        private void OnAchievemntButtonClicked()
        {
            Hide();
            GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
            gameServiceManager.OpenAchievement();
        }
    }
}
