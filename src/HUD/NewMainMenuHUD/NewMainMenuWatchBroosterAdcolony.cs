/*
 * Holds the audio setting, UI helper and ad config for a rewarded video path and mutes music
 * around playback. OnVideoStarted saves the mute state and OnVideoFinished restores it, so the two
 * must be paired in that order.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using Setting = Fenrivel.Setting;
    public class NewMainMenuWatchBroosterAdcolony
    {
        public event System.Action<Brooster.BroosterInfo.EBroosterType> me_onRewardBrooster;


        private Setting.MTBAudioSettingContainer _audioSetting;

        private Config.AdcolonyConfig _config;
        private NGUIHelper _nguiHelper;
        private bool _restoreMuteMusic;

        public NewMainMenuWatchBroosterAdcolony(Setting.MTBAudioSettingContainer audioSetting, NGUIHelper nguiHelper, Config.AdcolonyConfig config)
        {
            
            _audioSetting = audioSetting;
            _config = config;
            _nguiHelper = nguiHelper;
        }

        public bool m_isVideoAvailable
        {
            get { return false; }
        }



        /// <summary>
        /// Drops all reward subscribers and the audio and config references; any later
        /// OnVideoStarted or OnVideoFinished would then have no audio setting to use.
        /// </summary>
        public void OnDestroy()
        {
            me_onRewardBrooster = null;
            _audioSetting = null;
            _config = null;
        }

        /// <summary>
        /// Disables the UI receive mask only when a video is reported available.
        /// </summary>
        public void WatchAdColony()
        {
            if (m_isVideoAvailable)
            {
                _nguiHelper.EnableUIRecieveMask(false);
            }
        }

        private void OnVideoStarted()
        {
            _restoreMuteMusic = _audioSetting.m_muteMusic;
            _audioSetting.m_muteMusic = true;
        }

        private void OnVideoFinished
        (bool ad_was_shown)
        {
            _audioSetting.m_muteMusic = _restoreMuteMusic;
            return;
        }

        private void OnV4VCResult(bool success, string name, int amount)
        {

        }
    }
}
