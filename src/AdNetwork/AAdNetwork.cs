using ChartboostSDK;
using System;

namespace Fenrivel.AdNetwork
{
    /// <summary>
    /// Root Node of AdNetwork architecture.
    /// All AdNetworks extend this abstract class.
    /// </summary>
    public abstract class AAdNetwork
    {
        /// <summary>
        /// All callbacks are null until Initailize runs, and derived classes invoke some of them
        /// without a null check.
        /// </summary>
        protected Action _onDisplayRewardVideo;

        protected Action _onCloseRewardVideo;

        protected Action _onCompleteWatchVideo;

        protected Action _onFailedLoadVideo;

        protected Action _onCloseInterstitial;

        protected Action _onDisplayInterstitial;

        protected Action _onFailedInterstitial;

        /// <summary>
        /// Must be called before any show or cache method; overrides call this base first so the
        /// callbacks are stored before ad events can arrive.
        /// </summary>
        public virtual void Initailize(Action onDisplayRewardVideo, Action onCloseRewardVideo, Action onCompleteWatchVideo, Action onFailedLoadVideo, Action onCloseInterstitial, Action onDisplayInterstitial, Action onFailedInterstitial)
        {
            _onDisplayRewardVideo = onDisplayRewardVideo;
            _onCloseRewardVideo = onCloseRewardVideo;
            _onCompleteWatchVideo = onCompleteWatchVideo;
            _onFailedLoadVideo = onFailedLoadVideo;
            _onCloseInterstitial = onCloseInterstitial;
            _onDisplayInterstitial = onDisplayInterstitial;
            _onFailedInterstitial = onFailedInterstitial;
        }

        /// <summary>
        /// Is current ad network support interstitail ad ?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsInterstitailSupported()
        {
            // Defaults report no support and no readiness, so a network that overrides nothing
            // never shows an ad.
            return false;
        }

        /// <summary>
        /// Is current ad network support Video ?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsVideoSupported()
        {
            return false;
        }

        /// <summary>
        /// Is Video cache is completed?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsVideoReady()
        {
            return false;
        }

        /// <summary>
        /// Is Interstitial is ready to play ?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsInterstitialReady()
        {
            return false;
        }

        /// <summary>
        /// Play Video ad
        /// </summary>
        /// <returns></returns>
        public virtual bool PlayVideo()
        {
            return false;
        }

        /// <summary>
        /// Start Cache Video 
        /// </summary>
        public virtual void StartCacheVideo()
        {
        }

        /// <summary>
        /// Play interstitail Ad
        /// </summary>
        /// <returns></returns>
        public virtual bool ShowInterstitail()
        {
            return false;
        }

        /// <summary>
        /// Start Cache Interstitial
        /// </summary>
        public virtual void StartCacheInterstitial()
        {
        }

        /// <summary>
        /// Calls when game destroyed.
        /// </summary>
        public virtual void OnDestroy()
        {
        }
    }
}
