/*
 * Decides once per main menu start whether to offer the remove-ads item, then shows it in a popup
 * after a delay. Start checks the local profile's play counters and records the session count, so
 * the decision is made only when that count has changed. Update counts the delay down and retries
 * while another popup is open. Closing an interstitial ad restarts the delay for an offer that is
 * still pending.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    using IGP = Fenrivel.IGP;
    public class NewMainMenuSpecialContent : EventMonoBehavior
    {
        private enum ESpecialContentType
        {
            ESCT_INVALID = 0,
            ESCT_AD_DISABLE = 1,
            ESCT_STARTER_PACK = 2,
            ESCT_SHOW_AD = 3,
        }
        [SerializeField]
        private int _firstShowAdPlayCount;

        [SerializeField]
        private int _firstShowDisableAdPlayCount;

        [SerializeField]
        private PopupManager _popupManager;

        [SerializeField]
        private IGP.IAP.IAPShopItem _disableAd;

        [SerializeField]
        private IGP.IAP.IAPShopItem _starterPack;

        private BikePlayer.Profile.PlayerProfile _playerProfile;
        /// <summary>
        /// Seconds left before the offer is shown; Update counts it down only while an offer is
        /// pending.
        /// </summary>
        private float _showDelay;
        private ESpecialContentType _showSpecialContentType;

        private void Start()
        {
            InitializeEventClient();
            _showSpecialContentType = ESpecialContentType.ESCT_INVALID;

            RegisterCallBackForEvent(OnCloseAdInterstitial, Events.EMTBEventType.CLOSE_AD_EVENT);
            _playerProfile = Factory.ApplicationFactory.GetLocalPlayerProfile();

            _showDelay = 0f;

            // Runs only when there is an unsaved session count greater than zero that differs from
            // the one recorded last time; the assignment after this block ensures a later return
            // to the menu with the same count offers nothing.
            if (_playerProfile.m_notSavePlaySessionCount > 0 && _playerProfile.m_notSavePlaySessionCount != _playerProfile.m_lastNotSavePlaySessionCount)
            {
                // At or below either threshold, the offer appears only when the play count equals
                // _firstShowDisableAdPlayCount exactly, and not if ads are already disabled.
                if (_playerProfile.m_playCount <= _firstShowDisableAdPlayCount || _playerProfile.m_playCount <= _firstShowAdPlayCount)
                {
                    if (_playerProfile.m_playCount == _firstShowDisableAdPlayCount)
                    {
                        _showSpecialContentType = ESpecialContentType.ESCT_AD_DISABLE;
                    }

                    if(Factory.ApplicationFactory.ShouldDisableAd() && _showSpecialContentType == ESpecialContentType.ESCT_AD_DISABLE)
                    {
                        _showSpecialContentType = ESpecialContentType.ESCT_INVALID;
                    }
                }
                else
                {
                    // Past both thresholds the offer fires on play counts 10, 30, 50 and so on.
                    // For example, 30 gives decades 3, unit 0 and halfDecades 1, while 20 gives
                    // halfDecades 0 and nothing.
                    int playCount = _playerProfile.m_playCount;
                    int decades = playCount / 10;
                    int unit = playCount % 10;
                    int halfDecades = decades % 2;

                    if (!Factory.ApplicationFactory.ShouldDisableAd() && unit == 0 && halfDecades == 1)
                    {
                        _showSpecialContentType = ESpecialContentType.ESCT_AD_DISABLE;
                    }
                }
            }
            else
            {
                _showSpecialContentType = ESpecialContentType.ESCT_INVALID;
            }

            _playerProfile.m_lastNotSavePlaySessionCount = _playerProfile.m_notSavePlaySessionCount;

            _showDelay = 2f;
        }

        /// <summary>
        /// Gives a pending offer another 2 seconds once an interstitial closes, so it does not
        /// appear straight after the ad.
        /// </summary>
        private void OnCloseAdInterstitial()
        {
            if(_showSpecialContentType != ESpecialContentType.ESCT_INVALID)
            {
                _showDelay = 2f;
            }
        }

        private void Update()
        {
            if (_showSpecialContentType != ESpecialContentType.ESCT_INVALID && _showDelay > 0f)
            {
                _showDelay -= Time.deltaTime;
                if (_showDelay <= 0f && _showSpecialContentType == ESpecialContentType.ESCT_AD_DISABLE)
                {

                    // Another open popup pushes the offer back by 2 seconds instead of stacking on
                    // it.
                    if (_popupManager.IsShowAnyPopup())
                    {
                        _showDelay = 2f;
                    }
                    else
                    {
                        if(_showSpecialContentType == ESpecialContentType.ESCT_AD_DISABLE)
                        {
                            if(_disableAd != null)
                            {
                                _popupManager.ShowPopup(typeof(SpecialOfferPopUp), _disableAd);
                            }
                        }

                        // Cleared after the popup is shown, so the offer appears at most once per
                        // Start.
                        _showSpecialContentType = ESpecialContentType.ESCT_INVALID;
                    }
                }
            }
        }
    }
}
