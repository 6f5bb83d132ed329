/*
 * Coordinates several ad networks for rewarded videos and interstitials. Update waits until the
 * online manager reports a country code, then creates the AdMob, CB and Unity networks once, sorts
 * each into a video list and an interstitial list by what it supports, and starts caching. Each
 * list is walked round-robin: failed loads and closed ads move to the next network. A try counter
 * stops the walk after one full pass until a Show or TryToStartCache call resets it. Network
 * callbacks are raised again as the public events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using Fenrivel.Config;
using Fenrivel.Factory;

namespace Fenrivel.AdNetwork {
	public class AdNetworkCenter : MonoBehaviour {
		private List<AAdNetwork> _interstitialAdNetworkList;
		private List<AAdNetwork> _videoAdNetworkList;
		
		private int _selectedVideoAdIdx;
		private int _selectedInterstitialIdx;
		/// <summary>
		/// Cleared when a video is shown, set on completion, and passed to
		/// me_onFinishedCloseRewardVideo when the video closes.
		/// </summary>
		private bool _finishedWatchVideo;

		private int _interstitialAdNetworkTryCount;
		private int _videoAdNetworkTryCount;
		
		#region events
		public event System.Action<bool> me_onFinishedCloseRewardVideo;
		public event System.Action me_onDisplayRewardVideo;
		public event System.Action me_onFinishedCloseInterstitial;
		public event System.Action me_onDisplayInterstitial;
		#endregion
		
		#region properties
		/// <summary>
		/// An index equal to the list count means no network is selected, which reads as false. The
		/// lists exist only after Start.
		/// </summary>
		public bool m_isVideoAvailable {
			get { 
				Debug.LogFormat("AdNetworkCenter:m_isVideoAvailable Idx={0} Count={1}", _selectedVideoAdIdx, _videoAdNetworkList.Count);

				if (_selectedVideoAdIdx < _videoAdNetworkList.Count) {
					Debug.LogFormat("AdNetworkCenter:m_isVideoAvailable Ready={0}", _videoAdNetworkList[_selectedVideoAdIdx].IsVideoReady());
				}

				return _selectedVideoAdIdx < _videoAdNetworkList.Count ? _videoAdNetworkList[_selectedVideoAdIdx].IsVideoReady() : false; 
			}
		}
		#endregion
		
		#region methods
		public void Start() {
			_interstitialAdNetworkTryCount = 0;
			_videoAdNetworkTryCount = 0;
			_finishedWatchVideo = false;
			_interstitialAdNetworkList = new List<AAdNetwork>();
			_videoAdNetworkList = new List<AAdNetwork>();

		}
		
		/// <summary>
		/// Video takes the first ready network. The interstitial loop has no break, so the last
		/// ready one is kept. A list without a ready network starts a new caching pass.
		/// </summary>
		public void TryToStartCache() {
			_videoAdNetworkTryCount = 0;
			_interstitialAdNetworkTryCount = 0;
			bool bStartVideoCache = true;
			for(int idx = 0; idx < _videoAdNetworkList.Count; ++idx) {
				if (_videoAdNetworkList[idx].IsVideoReady()) {
					_selectedVideoAdIdx = idx;
					bStartVideoCache = false;
					break;
				}
			}
			
			bool bStartInerstitialCache = true;
			for(int idx = 0; idx < _interstitialAdNetworkList.Count; ++idx) {
				if (_interstitialAdNetworkList[idx].IsInterstitialReady()) {
					_selectedInterstitialIdx = idx;
					bStartInerstitialCache = false;
				}
			}
			
			if (true == bStartVideoCache) {
				SelectNextVideoAdNetwork();
			}

			if (true == bStartInerstitialCache) {
				SelectNextInterstitialAdNetwork();
			}
		}
		
		/// <summary>
		/// Returns false in every case; the outcome arrives through me_onFinishedCloseRewardVideo.
		/// </summary>
		public bool ShowRewardVideo() {
			_finishedWatchVideo = false;
			_videoAdNetworkTryCount = 0;


			Debug.Log("Fenrivel AdNetworkCenter:ShowRewardVideo B");
			if (_selectedVideoAdIdx < _videoAdNetworkList.Count) {
				Debug.Log("Fenrivel AdNetworkCenter:ShowRewardVideo A");
				_videoAdNetworkList[_selectedVideoAdIdx].PlayVideo();	
			}
			return false;
		}
		
		public void ShowInterstial() {
			_interstitialAdNetworkTryCount = 0;
			if (_interstitialAdNetworkList != null && _interstitialAdNetworkList.Count > 0 && _selectedInterstitialIdx < _interstitialAdNetworkList.Count) {
				_interstitialAdNetworkList[_selectedInterstitialIdx].ShowInterstitail();
			}
		}
		#endregion
		
		private string[] SEA_COUNTRY_CODES = new string[12]{
			"BN", "MM", "KH", "TL", "ID", "LA", "MY", "PH", "SG", "TH", "VN", "IN"
		};

		/// <summary>
		/// Exact, case-sensitive match against the twelve codes above.
		/// </summary>
		private bool IsSEACountry(string countryCode) {
			for(int i = 0; i < SEA_COUNTRY_CODES.Length; ++i) {
				if (countryCode == SEA_COUNTRY_CODES[i]) {
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// A network that supports both kinds is added to both lists.
		/// </summary>
		private void AddAdNetwork(AAdNetwork adNetwork) {
			if (adNetwork.IsVideoSupported()) {
				_videoAdNetworkList.Add(adNetwork);
			} 
			
			if (adNetwork.IsInterstitailSupported()) {
				_interstitialAdNetworkList.Add(adNetwork);
			}
		}

		private bool _initailizeAdNetwork = false;
		/// <summary>
		/// Polls every frame until the country code is non-empty, and the flag is set first so that
		/// setup runs once. The insertion order (AdMob, CB, Unity) is the rotation order.
		/// </summary>
		private void Update() {
			if (!_initailizeAdNetwork) {
				var gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
				if (!string.IsNullOrEmpty(gameOnlineManager.m_countryCode)) {

					_initailizeAdNetwork = true;
					
					AAdNetwork adMobNetwork = new AdmobNetwork();
					adMobNetwork.Initailize(this.OnDisplayRewardVideo, this.OnCloseRewardVideo, 
                                this.OnCompleteWatchVideo, this.OnFailedDownloadVideo, this.OnCloseInterstitial, 
                                this.OnDisplayInterstitial, this.OnFailedInterstitial);
					AddAdNetwork(adMobNetwork);
					
					AAdNetwork cbAdNetwork = new CBAdNetwork();
					cbAdNetwork.Initailize(this.OnDisplayRewardVideo, this.OnCloseRewardVideo, 
                               this.OnCompleteWatchVideo, this.OnFailedDownloadVideo, this.OnCloseInterstitial, 
                               this.OnDisplayInterstitial, this.OnFailedInterstitial);
					AddAdNetwork(cbAdNetwork);
					
					AAdNetwork unityAdNetwork = new UnityAdNetwork();
					unityAdNetwork.Initailize(this.OnDisplayRewardVideo, this.OnCloseRewardVideo, 
                                  this.OnCompleteWatchVideo, this.OnFailedDownloadVideo, this.OnCloseInterstitial, 
                                  this.OnDisplayInterstitial, this.OnFailedInterstitial);
					AddAdNetwork(unityAdNetwork);
					
					// Starting at Count makes the first selection wrap to index 0. If ads are
					// disabled, interstitials are not cached, but video still is.
					_selectedVideoAdIdx = _videoAdNetworkList.Count;
					_selectedInterstitialIdx = _interstitialAdNetworkList.Count;
					_interstitialAdNetworkTryCount = 0;
					_videoAdNetworkTryCount = 0;

					if(!ApplicationFactory.ShouldDisableAd())
					{
						SelectNextInterstitialAdNetwork();
					}

					SelectNextVideoAdNetwork();
				}
			}
		}
		
		/// <summary>
		/// Works like SelectNextVideoAdNetwork, but over the interstitial list.
		/// </summary>
		private void SelectNextInterstitialAdNetwork() {
			if (_interstitialAdNetworkList.Count > 0 && _interstitialAdNetworkTryCount < _interstitialAdNetworkList.Count) {
				++_interstitialAdNetworkTryCount;
				++_selectedInterstitialIdx;
				if (_selectedInterstitialIdx >= _interstitialAdNetworkList.Count) {
					_selectedInterstitialIdx = 0;
				}
				
				_interstitialAdNetworkList[_selectedInterstitialIdx].StartCacheInterstitial();
			}
		}
		
		/// <summary>
		/// With three networks and index 3, the first call moves to 0 and failures move to 1 and 2.
		/// A fourth call does nothing because the try count has reached 3.
		/// </summary>
		private void SelectNextVideoAdNetwork() {
			if (_videoAdNetworkList.Count > 0 && _videoAdNetworkTryCount < _videoAdNetworkList.Count) {
				++_videoAdNetworkTryCount;
				++_selectedVideoAdIdx;
				if (_selectedVideoAdIdx >= _videoAdNetworkList.Count) {
					_selectedVideoAdIdx = 0;
				}
				
				_videoAdNetworkList[_selectedVideoAdIdx].StartCacheVideo();
			}
		}
		
		private void OnFailedDownloadVideo() {
			SelectNextVideoAdNetwork();
		}
		
		private void OnCompleteWatchVideo() {
			_finishedWatchVideo = true;
		}
		
		private void OnDisplayRewardVideo() {
			if (null != me_onDisplayRewardVideo) {
				me_onDisplayRewardVideo();
			}
		}
		
		/// <summary>
		/// Listeners hear the result first. Then the next network starts caching, so rotation
		/// advances even after a successful view.
		/// </summary>
		private void OnCloseRewardVideo() {
			if (null != me_onFinishedCloseRewardVideo) {
				me_onFinishedCloseRewardVideo(_finishedWatchVideo);
			}
			
			SelectNextVideoAdNetwork();
		}
		
		/// <summary>
		/// Here the next network is selected before listeners are told.
		/// </summary>
		private void OnCloseInterstitial() {
			SelectNextInterstitialAdNetwork();

			if (null != me_onFinishedCloseInterstitial) {
				me_onFinishedCloseInterstitial();
			}
		}
		
		private void OnDisplayInterstitial() {
			if (null != me_onDisplayInterstitial) {
				me_onDisplayInterstitial();
			}
		}
		
		private void OnFailedInterstitial() {
			SelectNextInterstitialAdNetwork();
		}
		
		/// <summary>
		/// Resets only the video index; the lists and subscriptions are left as they are.
		/// </summary>
		public void OnDestroy() {
			_selectedVideoAdIdx = 0;
		}
	}
}
