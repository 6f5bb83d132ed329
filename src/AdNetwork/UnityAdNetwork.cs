/*
 * Implements AAdNetwork with Unity Ads. Initailize reads the game ID and test-mode flag from the
 * game config and starts the SDK, and the two ad kinds differ only by placement ID. Each show
 * passes a result callback, so close and completion are reported from the ad result rather than
 * from SDK events, and no unsubscription is needed.
 */
using Fenrivel.Config;
using Fenrivel.Factory;
using System;
using UnityEngine.Advertisements;

namespace Fenrivel.AdNetwork
{
    /// <summary>
    /// Ad Network using Unity.
    /// </summary>
    public class UnityAdNetwork : AAdNetwork
    {
        /// <summary>
        /// Placement IDs for Unity Ads
        /// </summary>
        private static readonly string _interstitialID = "video";
        /// <summary>
        /// These IDs feed both the IsReady checks and Advertisement.Show, so readiness and display
        /// always refer to the same placement.
        /// </summary>
        private static readonly string _rewardVideoID = "rewardedVideo";

        /// <summary>
        /// Initialize.
        /// </summary>
        public override void Initailize(Action onDisplayRewardVideo, Action onCloseRewardVideo, Action onCompleteWatchVideo, Action onFailedLoadVideo, Action onCloseInterstitial, Action onDisplayInterstitial, Action onFailedInterstitial)
        {
            base.Initailize(onDisplayRewardVideo, onCloseRewardVideo, onCompleteWatchVideo, onFailedLoadVideo, onCloseInterstitial, onDisplayInterstitial, onFailedInterstitial);
            UnityAdConfig unityAdConfig = Factory.ApplicationFactory.GetGameConfig().m_unityAdConfig;
            Advertisement.Initialize(unityAdConfig.m_gameID, unityAdConfig.m_testMode);
        }

		public override bool IsInterstitailSupported()
        {
            return Advertisement.isSupported;
        }

		public override bool IsVideoSupported()
        {
            return Advertisement.isSupported;
        }

        public override bool IsInterstitialReady()
        {
            return Advertisement.isSupported && Advertisement.IsReady(_interstitialID);
        }

        public override bool IsVideoReady()
        {
            return Advertisement.isSupported && Advertisement.IsReady(_rewardVideoID);
        }

        public override bool PlayVideo()
        {
            // Refuses while another ad is on screen. The display callback runs before Show, so the
            // game is notified before the ad call is made.
            if (IsVideoReady() && !Advertisement.isShowing)
            {
                _onDisplayRewardVideo();
                ShowOptions showOptions = new ShowOptions();
                showOptions.resultCallback = new Action<ShowResult>(OnRewardVideoResult);
                Advertisement.Show(_rewardVideoID, showOptions);
                return true;
            }
            return false;
        }

        public override bool ShowInterstitail()
        {
            if (IsInterstitialReady() && !Advertisement.isShowing)
            {
                _onDisplayInterstitial();
                ShowOptions showOptions = new ShowOptions();
                showOptions.resultCallback = new Action<ShowResult>(OnInterestialResult);
                Advertisement.Show(_interstitialID, showOptions);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the base no-op; readiness here comes only from Advertisement.IsReady.
        /// </summary>
        public override void StartCacheInterstitial()
        {
            base.StartCacheInterstitial();
        }

        public override void StartCacheVideo()
        {
            base.StartCacheVideo();
        }

        public override void OnDestroy()
        {

        }

        private void OnInterestialResult(ShowResult result)
        {
            // Every result, failure included, is reported as a close.
            _onCloseInterstitial();
        }

        private void OnRewardVideoResult(ShowResult result)
        {
            // Example: a skipped or failed video yields Skipped or Failed, so only the close
            // callback runs. A Finished video runs completion and then close, in that order.
            if (result == ShowResult.Finished)
            {
                _onCompleteWatchVideo();
            }
            _onCloseRewardVideo();
        }
    }
}
