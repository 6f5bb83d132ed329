/*
 * Fills a label each frame with the time left until the leaderboard score reset. The countdown
 * object is built in Start from the cloud backend and leaderboard services. Until it reports
 * ready, the label shows the localized "Loading" text.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using Online = Fenrivel.Online;
    public class NewMainMenuResetCountdownHUD : MonoBehaviour
    {
        [SerializeField]
        private UILabel _resetLabel;
        ResetScoreCountDown _resetCountDown;
        // Use this for initialization
        void Start()
        {
            AWS.AWSElasticBeanStalk awsBeanStalk = Factory.ApplicationFactory.GetAWSElasticBeanStalk();
            Online.OnlineLeaderboardManager onlineLeaderboardManager = Factory.ApplicationFactory.GetOnlineLeaderboardManager();
            _resetCountDown = new ResetScoreCountDown(awsBeanStalk, onlineLeaderboardManager);
        }

        // Update is called once per frame
        void Update()
        {
            // When ready, the localized "ResetTime" template is formatted with days, hours,
            // minutes and seconds as arguments 0 to 3.
            if(_resetCountDown.m_isReady)
            {
                TimeSpan timeTillReset = _resetCountDown.m_timeTillReset;

                string str = GameLocalization.GameLocalizationManager.GetTranslateText("ResetTime");

                _resetLabel.text = string.Format(str, timeTillReset.Days, timeTillReset.Hours, timeTillReset.Minutes, timeTillReset.Seconds);
            }
            else
            {
                _resetLabel.text = GameLocalization.GameLocalizationManager.GetTranslateText("Loading");
            }
        }
    }
}
