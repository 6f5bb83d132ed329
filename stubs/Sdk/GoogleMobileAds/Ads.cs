// Stand-in for the Google Mobile Ads SDK's banner and interstitial ads (not the real service): no ad is ever loaded or shown.
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }

		public override string ToString()
		{
			return Message;
		}
	}

	internal static class StandInAds
	{
		internal const string NoAdsMessage = "stand-in: no ads";
	}

	/// <summary>
	/// LoadAd raises AdFailedToLoad ("stand-in: no ads") before it returns; no other event is ever raised.
	/// </summary>
	public class BannerView
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			AdUnitId = adUnitId;
			AdSize = adSize;
			Position = position;
		}

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdLeftApplication;

		public string AdUnitId { get; private set; }

		public AdSize AdSize { get; private set; }

		public AdPosition Position { get; private set; }

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("[AdMob stand-in] banner " + AdUnitId + ": " + StandInAds.NoAdsMessage);
			EventHandler<AdFailedToLoadEventArgs> handler = AdFailedToLoad;
			if (handler != null)
			{
				handler(this, new AdFailedToLoadEventArgs { Message = StandInAds.NoAdsMessage });
			}
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}
	}

	/// <summary>
	/// LoadAd raises AdFailedToLoad ("stand-in: no ads") before it returns; IsLoaded is always false and Show does nothing.
	/// </summary>
	public class InterstitialAd
	{
		public InterstitialAd(string adUnitId)
		{
			AdUnitId = adUnitId;
		}

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public string AdUnitId { get; private set; }

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("[AdMob stand-in] interstitial " + AdUnitId + ": " + StandInAds.NoAdsMessage);
			EventHandler<AdFailedToLoadEventArgs> handler = AdFailedToLoad;
			if (handler != null)
			{
				handler(this, new AdFailedToLoadEventArgs { Message = StandInAds.NoAdsMessage });
			}
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
		}
	}
}
