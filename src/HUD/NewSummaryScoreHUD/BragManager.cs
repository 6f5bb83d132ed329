/*
 * Opens the brag popup and fills it from the end-of-run summary: score, XP, coins, rank and name,
 * plus the profile picture from the online manager's login manager. StartBrag and a successful
 * login result both lead to the same routine.
 */
using UnityEngine;
using Fenrivel.Online;
using Fenrivel.HUD.Online;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
    public class BragManager
    {
        private PopupManager _popUpManager;
        private NewSummaryScoreHUD _summaryScoreHUD;
        private GameOnlineManager _gameOnlineManager;

        public BragManager(NewSummaryScoreHUD summaryScoreHUD, GameOnlineManager gameOnlineManager, PopupManager popupManager)
        {
            _summaryScoreHUD = summaryScoreHUD;
            _popUpManager = popupManager;
            _gameOnlineManager = gameOnlineManager;
        }

        public void StartBrag()
        {
            InternalStartBrag();
        }

        private void InternalStartBrag()
        {
            // The result is cast with as, so the popup manager must return a BragPopup for Setting
            // to run.
            BragPopup bragPopup = _popUpManager.ShowPopup(typeof(BragPopup)) as BragPopup;
            bragPopup.Setting(_gameOnlineManager.m_facebookManager, _gameOnlineManager.m_facebookManager.m_userProfilePicture,
                                _summaryScoreHUD.GetFinalScore(), _summaryScoreHUD.GetFinalXPValue(), _summaryScoreHUD.GetFinalCoinValue(),
                                _summaryScoreHUD.GetRank(), _summaryScoreHUD.GetUserName());
        }

        private void OnFBLoginResult(EFBLoginResult result)
        {
            // Any other login result leaves the popup closed.
            if(result == EFBLoginResult.SUCCESS)
            {
                InternalStartBrag();
            }
        }

        
    }
}
