/*
 * Adapts a Google Mobile Ads interstitial to the AAdNetwork interface used by AdNetworkCenter.
 * Initailize creates one InterstitialAd from the configured unit id and routes its SDK events to
 * the parameterless callbacks passed in. Caching loads an ad only when none is loaded, and showing
 * records a GameAnalytics design event first.
 */
using UnityEngine;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using Fenrivel.Factory;
using Fenrivel.Config;
using GameAnalyticsSDK.Events;

namespace Fenrivel.AdNetwork
{
    public class AdmobNetwork : AAdNetwork
    {
        private InterstitialAd _interstitial;

        public AdmobNetwork ()
        {
        }

        public override void Initailize (Action onDisplayRewardVideo, Action onCloseRewardVideo,
            Action onCompleteWatchVideo, Action onFailedLoadVideo, Action onCloseInterstitial,
            Action onDisplayInterstitial, Action onFailedInterstitial )
        {
            // The base call comes first; the handlers below invoke _onFailedInterstitial,
            // _onCloseInterstitial and _onDisplayInterstitial.
            base.Initailize (onDisplayRewardVideo, onCloseRewardVideo, onCompleteWatchVideo, onFailedLoadVideo,
                onCloseInterstitial, onDisplayInterstitial, onFailedInterstitial);
			
         Fenrivel.Config.GameConfig gameconfig = ApplicationFactory.GetGameConfig();
            _interstitial = new InterstitialAd(gameconfig.m_adMobConfig.m_adMobInterstitial);
            _interstitial.AdClosing += OnClosingInterstitial;
            _interstitial.AdClosed += OnCloseInterstitial;
            _interstitial.AdOpened += OnDisplayInterstitial;
            _interstitial.AdFailedToLoad += OnFailedToLoadInterstitial;
        }


        public override bool IsInterstitailSupported ()
        {
            return true;
        }


        /// <summary>
        /// Checks for null, so it returns false before Initailize has run.
        /// </summary>
        public override bool IsInterstitialReady ()
        {
            return (null == _interstitial ? false : _interstitial.IsLoaded ());
        }


        /// <summary>
        /// Returns false without showing or logging when no ad is loaded.
        /// </summary>
        public override bool ShowInterstitail ()
        {
            if (IsInterstitialReady ())
            {
                GA_Design.NewEvent ("Ad:Interstitial:Show:Admob");
                _interstitial.Show ();
                return true;
            }
            
            return false;
        }


        /// <summary>
        /// Skipping the load when an ad is ready keeps that ad in place when AdNetworkCenter
        /// rotates back to this network. Initailize must have run first.
        /// </summary>
        public override void StartCacheInterstitial ()
        {
            if (!IsInterstitialReady ())
            {
                AdRequest request = new AdRequest.Builder ().Build ();
                _interstitial.LoadAd (request);
            }
        }


        /// <summary>
        /// A load failure makes AdNetworkCenter move to its next interstitial network.
        /// </summary>
        private void OnFailedToLoadInterstitial (object sender, EventArgs args)
        {
            _onFailedInterstitial ();
        }


        private void OnCloseInterstitial (object sender, EventArgs args)
        {
            _onCloseInterstitial ();
        }


        private void OnClosingInterstitial (object sender, EventArgs args)
        {
        }


        private void OnDisplayInterstitial (object sender, EventArgs args)
        {
            _onDisplayInterstitial ();
        }


        /// <summary>
        /// Detaches the three forwarding handlers so that later SDK events stop reaching the
        /// callbacks.
        /// </summary>
        public override void OnDestroy ()
        {
            if (null != _interstitial)
            {
                _interstitial.AdClosed -= OnCloseInterstitial;
                _interstitial.AdOpened -= OnDisplayInterstitial;
                _interstitial.AdFailedToLoad -= OnFailedToLoadInterstitial;
            }
        }
    }

}
