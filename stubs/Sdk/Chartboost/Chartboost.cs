// Stand-in for the Chartboost SDK (not the real service): no ads are shown; caching and showing report "no ad found".
using System;

namespace ChartboostSDK
{
	public enum CBLocation
	{
		MainMenu,
		LevelComplete
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public static class CBSettings
	{
		public static string AppId { get; private set; }

		public static void setAppId(string appId, string appSignature)
		{
			// The real CBSettings also keeps appSignature, which the SDK needs along with the app
			// id; this stub drops it and keeps only the app id.
			AppId = appId;
			UnityEngine.Debug.Log("[Chartboost stand-in] app id set");
		}
	}

	/// <summary>
	/// has* is always false. cache* and show* raise the matching didFailToLoad… event with NoAdFound
	/// before they return; no other event is ever raised.
	/// </summary>
	public static class Chartboost
	{
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return false;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			// The real SDK fetches an ad in the background and reports later through
			// didCacheInterstitial or didFailToLoadInterstitial; here the failure handler runs
			// inside this call, so handlers must cope with being re-entered from
			// cacheInterstitial.
			FailInterstitial(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			FailInterstitial(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			FailRewardedVideo(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			FailRewardedVideo(location);
		}

		private static void FailInterstitial(CBLocation location)
		{
			UnityEngine.Debug.Log("[Chartboost stand-in] interstitial " + location + ": no ad found");
			Action<CBLocation, CBImpressionError> handler = didFailToLoadInterstitial;
			if (handler != null)
			{
				handler(location, CBImpressionError.NoAdFound);
			}
		}

		private static void FailRewardedVideo(CBLocation location)
		{
			UnityEngine.Debug.Log("[Chartboost stand-in] rewarded video " + location + ": no ad found");
			Action<CBLocation, CBImpressionError> handler = didFailToLoadRewardedVideo;
			if (handler != null)
			{
				handler(location, CBImpressionError.NoAdFound);
			}
		}
	}
}
