/*
 * Wraps the ad network center for the main menu, which is not a MonoBehaviour, so its owner must
 * call OnDestroy to drop the four ad event subscriptions made in the constructor. When a reward
 * video or an interstitial is displayed, it saves the music mute state, mutes music and turns off
 * the UI receive mask. On close it restores both. A fully watched reward video picks a booster at
 * random and raises me_onRewardBrooster.
 */
using Fenrivel.Brooster;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using Setting = Fenrivel.Setting;
    public class NewMainMenuVideoAdCenter
    {
        public event System.Action<BroosterInfo.EBroosterType> me_onRewardBrooster;
        public event System.Action<bool> me_onRewardVideoAvailable;
        private AdNetwork.AdNetworkCenter _adnetworkCenter;
        private Setting.MTBAudioSettingContainer _audioSetting;
        /// <summary>
        /// Mute state saved when an ad is displayed; the close handlers restore it, so they rely on
        /// the display event having fired first.
        /// </summary>
        private bool _restoreMuteMusic;
        private NGUIHelper _nguiHelper;

        public NewMainMenuVideoAdCenter(Setting.MTBAudioSettingContainer audioSetting, NGUIHelper nguiHelper)
        {
            _nguiHelper = nguiHelper;
            _audioSetting = audioSetting;
            _adnetworkCenter = Fenrivel.Factory.ApplicationFactory.GetAdNetworkCenter();
            _adnetworkCenter.me_onFinishedCloseRewardVideo += OnCloseRewardVideo;
            _adnetworkCenter.me_onDisplayRewardVideo += OnDisplayRewardVideo;

            _adnetworkCenter.me_onDisplayInterstitial += OnDisplayRewardVideo;
            _adnetworkCenter.me_onFinishedCloseInterstitial += OnCloseInterstitial;
        }
        public bool m_isVideoAvailable
        {
            get
            {
                // Reports false when no ad network center was obtained.
                return _adnetworkCenter != null ? _adnetworkCenter.m_isVideoAvailable : false;
            }
        }

        private void OnDisplayRewardVideo()
        {
            UnityEngine.Debug.Log("Fenrivel NewMainMenuVideoAdCenter:OnDisplayRewardVideo");
            _restoreMuteMusic = _audioSetting.m_muteMusic;
            _audioSetting.m_muteMusic = true;
            _nguiHelper.EnableUIRecieveMask(false);
        }

        private void OnCloseInterstitial()
        {
            UnityEngine.Debug.Log("Fenrivel NewMainMenuVideoAdCenter:OnCloseInterstitial");
            _nguiHelper.EnableUIRecieveMask(true);
            _audioSetting.m_muteMusic = _restoreMuteMusic;
        }

        

        private void OnCloseRewardVideo(bool finishedWatch)
        {
            UnityEngine.Debug.Log("Fenrivel NewMainMenuVideoAdCenter:OnCloseRewardVideo");
            _nguiHelper.EnableUIRecieveMask(true);
            _audioSetting.m_muteMusic = _restoreMuteMusic;

            // Subscribers are told after every reward video close that no video is available.
            if (me_onRewardVideoAvailable != null)
            {
                me_onRewardVideoAvailable(false);
            }

            if (finishedWatch)
            {
                UnityEngine.Debug.Log("Fenrivel NewMainMenuVideoAdCenter:OnCompleteWatchVideo");
                if (me_onRewardBrooster != null)
                {
                    // Random.value lies in 0 to 1 and is compared with the cumulative thresholds
                    // 0.1, 0.3 and 0.65; e.g. 0.5 yields EBT_DOUBLE_XP and 0.8 yields
                    // EBT_POWER_UP_TIME.
                    float randomValue = UnityEngine.Random.value;

                    float secondChanceProb = 0.1f;
                    float doubleXPProb = 0.2f;
                    float powerUpTimeProb = 0.35f;


                    if (randomValue <= secondChanceProb)
                    {
                        me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
                    }
                    else if(randomValue <= (doubleXPProb + secondChanceProb))
                    {
                        me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
                    }
                    else if (randomValue <= (doubleXPProb + secondChanceProb + powerUpTimeProb))
                    {
                        me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_DOUBLE_XP);
                    }
                    else
                    {
                        me_onRewardBrooster(BroosterInfo.EBroosterType.EBT_POWER_UP_TIME);
                    }
                }
            }
        }

        public void ShowRewardVideo()
        {
            _adnetworkCenter.ShowRewardVideo();
        }

        public void OnDestroy()
        {
            if (_adnetworkCenter != null)
            {
                // Unregister Ad events
                _adnetworkCenter.me_onFinishedCloseRewardVideo -= OnCloseRewardVideo;
                _adnetworkCenter.me_onDisplayRewardVideo -= OnDisplayRewardVideo;


                _adnetworkCenter.me_onDisplayInterstitial -= OnDisplayRewardVideo;
                _adnetworkCenter.me_onFinishedCloseInterstitial -= OnCloseInterstitial;
            }
        }
    }
}
