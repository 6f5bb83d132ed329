/*
 * Shows the local player's level number, the percentage toward the next level and a progress
 * slider, redrawing when the profile's AWS data loads or unloads.
 */
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.BikePlayer;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD {
    public class NewMainMenuLevelBar : MonoBehaviour {
        [SerializeField]
        UILabel _levelLabel;

        [SerializeField]
        UILabel _percentLabel;

        [SerializeField]
        UISlider _progressBar;

        PlayerProfile _playerProfile;

        void Start () {
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _playerProfile.me_onFinishLoadProfileAWS += new OnFinishLoadProfileAWS(OnLoadProfile);
            _playerProfile.me_onUnloadedProfileAWS += new OnUnloadedProfileAWS(OnUnloadProfile);
            UpdateLevel(_playerProfile);
        }

        /// <summary>
        /// Progress is current XP over current XP plus XP left. With 30 XP and 70 left, progress is
        /// 0.7 and the label reads "70%"; FloorToInt turns 69.9 into 69.
        /// </summary>
        void UpdateLevel (PlayerProfile playerProfile) {
            _levelLabel.text = playerProfile.m_currentLevel.ToString();
            int xpLeft = PlayerProgressionInfo.GetXPLeftToNextLevel(playerProfile.m_currentLevel, playerProfile.m_currentXP);
            int xpTotal = xpLeft + playerProfile.m_currentXP;
            float progress = 1f - (float)xpLeft / (float)xpTotal;
            _percentLabel.text = string.Format("{0}%", Mathf.FloorToInt(100f * progress));
            _progressBar.sliderValue = progress;
        }

        /// <summary>
        /// Redraws only when the finished load included gameplay info.
        /// </summary>
        void OnLoadProfile (string error, EProfileAWSDataFlag dataFlag, EProfileLoadingFlag loadingFlag, PlayerProfile playerProfile) {
            if ((dataFlag & EProfileAWSDataFlag.GAMEPLAY_INFO) > 0) {
                UpdateLevel(playerProfile);
            }
        }

        void OnUnloadProfile (PlayerProfile playerProfile) {
            UpdateLevel(playerProfile);
        }

        /// <summary>
        /// Unhooks from the profile that Start subscribed to.
        /// </summary>
        void OnDestroy () {
            _playerProfile.me_onFinishLoadProfileAWS -= new OnFinishLoadProfileAWS(OnLoadProfile);
            _playerProfile.me_onUnloadedProfileAWS -= new OnUnloadedProfileAWS(OnUnloadProfile);
        }
    }
}
