/*
 * Adapts the Chartboost SDK to the AAdNetwork contract. Initailize stores the game's callbacks and
 * subscribes private handlers to Chartboost's static events, and OnDestroy removes the same
 * handlers. Rewarded videos are checked, cached and shown at the MainMenu location, and
 * interstitials at LevelComplete, so readiness and display must use the location the ad was cached
 * for. The handlers pass SDK events on to the stored callbacks, and several first log a
 * GameAnalytics design event.
 */
using ChartboostSDK;
using GameAnalyticsSDK.Events;
using UnityEngine;
using System;

namespace Fenrivel.AdNetwork
{
    public class CBAdNetwork : AAdNetwork
    {
        public override void Initailize(Action onDisplayRewardVideo, Action onCloseRewardVideo, Action onCompleteWatchVideo, Action onFailedLoadVideo, Action onCloseInterstitial, Action onDisplayInterstitial, Action onFailedInterstitial)
        {
			base.Initailize(onDisplayRewardVideo, onCloseRewardVideo, onCompleteWatchVideo, onFailedLoadVideo, onCloseInterstitial, onDisplayInterstitial, onFailedInterstitial);
			// Chartboost's events are static, so every handler added here stays attached until
			// OnDestroy removes it. Calling Initailize twice without OnDestroy in between would
			// add each handler twice and fire every callback twice.
			Chartboost.didCompleteRewardedVideo += CompleteWatchWatchVideo;
			Chartboost.didCacheRewardedVideo += OnCacheRewardVideo;
			Chartboost.didCloseRewardedVideo += OnCloseRewardVideo;
			Chartboost.didDisplayRewardedVideo += OnDisplayRewardVideo;
			Chartboost.didFailToLoadRewardedVideo += OnFailedToLoadRewardedVideo;
			Chartboost.didCacheInterstitial += OnCacheInterstitial;
			Chartboost.didCloseInterstitial += OnCloseInterstitial;
			Chartboost.didFailToLoadInterstitial += OnFailedToLoadInterstitial;
            Chartboost.didDisplayInterstitial += OnShowInterstitial;
		}

		public override bool IsInterstitailSupported()
		{
			return true;
		}

		public override bool IsVideoSupported()
		{
			return true;
		}

        public override bool IsVideoReady()
        {
            // Readiness comes only from the SDK's cache for the MainMenu location.
            return Chartboost.hasRewardedVideo(CBLocation.MainMenu);
        }

        public override bool PlayVideo()
        {
            // Shows only a video that is already cached. It returns false without asking the SDK
            // to cache one, so callers run StartCacheVideo first.
            if (IsVideoReady())
            {
                Chartboost.showRewardedVideo(CBLocation.MainMenu);
                return true;
            }
            return false;
        }

		public override void StartCacheVideo()
		{
			// Skips the cache request when a video is already cached.
			if (!IsVideoReady())
			{
				Chartboost.cacheRewardedVideo(CBLocation.MainMenu);
			}
		}

        public override bool IsInterstitialReady()
        {
            return Chartboost.hasInterstitial(CBLocation.LevelComplete);
        }

        public override bool ShowInterstitail()
        {
            if (IsInterstitialReady())
            {
                Chartboost.showInterstitial(CBLocation.LevelComplete);
                return true;
            }
            return false;
        }

		public override void StartCacheInterstitial()
		{
			if (!IsInterstitialReady())
			{
				Chartboost.cacheInterstitial(CBLocation.LevelComplete);
			}
		}

		/// <summary>
		/// Must remove exactly the handlers added in Initailize. Otherwise the static events keep
		/// references to this instance and go on invoking it after it is destroyed.
		/// </summary>
		public override void OnDestroy()
		{
			Chartboost.didCompleteRewardedVideo -= CompleteWatchWatchVideo;
			Chartboost.didCacheRewardedVideo -= OnCacheRewardVideo;
			Chartboost.didCloseRewardedVideo -= OnCloseRewardVideo;
			Chartboost.didDisplayRewardedVideo -= OnDisplayRewardVideo;
			Chartboost.didFailToLoadRewardedVideo -= OnFailedToLoadRewardedVideo;
			Chartboost.didCacheInterstitial -= OnCacheInterstitial;
			Chartboost.didCloseInterstitial -= OnCloseInterstitial;
			Chartboost.didFailToLoadInterstitial -= OnFailedToLoadInterstitial;
			Chartboost.didDisplayInterstitial -= OnShowInterstitial;
		}

		private void OnFailedToLoadInterstitial(CBLocation location, CBImpressionError error)
		{
			_onFailedInterstitial();
		}

		/// <summary>
		/// A successful cache needs no action, because IsInterstitialReady reads readiness from the
		/// SDK on demand.
		/// </summary>
		private void OnCacheInterstitial(CBLocation location)
		{
		}

        private void OnShowInterstitial(CBLocation location)
        {
            _onDisplayInterstitial();
        }

		private void OnCloseInterstitial(CBLocation location)
		{
            GA_Design.NewEvent("Ad:Interstitial:Show:Chartboost");
			_onCloseInterstitial();
		}

		private void OnDisplayRewardVideo(CBLocation cbLocation)
		{
            GA_Design.NewEvent("Ad:Video:Start:Chartboost");
			// The reward-video callbacks are null-checked here, so they may be passed as null.
			if (_onDisplayRewardVideo != null)
			{
				_onDisplayRewardVideo();
			}
		}

		private void OnFailedToLoadRewardedVideo(CBLocation cbLocation, CBImpressionError error)
		{
            GA_Design.NewEvent("Ad:Video:Failed:Chartboost");
			if (_onFailedLoadVideo != null)
			{
				_onFailedLoadVideo();
			}
		}

		private void OnCloseRewardVideo(CBLocation cbLocation)
		{
			if (_onCloseRewardVideo != null)
			{
 				_onCloseRewardVideo();
			}
        }

		private void OnCacheRewardVideo(CBLocation cbLocation)
		{
		}

		/// <summary>
		/// The int argument from Chartboost is not used; only the fact of completion is passed on.
		/// </summary>
		private void CompleteWatchWatchVideo(CBLocation cbLocation, int i)
		{
            GA_Design.NewEvent("Ad:Video:Finish:Chartboost");
			if (_onCompleteWatchVideo != null)
			{
				_onCompleteWatchVideo();
			}
		}
    }
}
