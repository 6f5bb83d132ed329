/*
 * Requests an AdMob interstitial on Start. Each LoadNewAd call replaces the ad object with a new
 * one, and ShowAd shows the ad only once it has loaded.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using Fenrivel.Config;
using Fenrivel.Factory;

namespace Fenrivel.Admob {
	public class BRINERIOAdmobInterstitial : MonoBehaviour {

		private InterstitialAd _interstitial;

		public InterstitialAd m_interstitial {
			get { return _interstitial; }
		}

		void Start () {
			LoadNewAd ();
		}

		public void LoadNewAd() {
			GameConfig gameConfig = ApplicationFactory.GetGameConfig ();
			_interstitial = new InterstitialAd (gameConfig.m_adMobConfig.m_adMobInterstitial);

			AdRequest adRequest = new AdRequest.Builder().Build();
			_interstitial.LoadAd (adRequest);
		}

		public void ShowAd() {
			// Relies on LoadNewAd having set _interstitial, which Start does.
			if (_interstitial.IsLoaded ()) {
				_interstitial.Show ();
			}
		}
	}
}
