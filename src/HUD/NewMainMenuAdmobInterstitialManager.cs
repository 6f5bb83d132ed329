/*
 * Shows a main-menu interstitial ad once the local player's play count reaches a threshold, then
 * raises that threshold by _showAfterPlayGames. Start removes this component when ads are
 * disabled; otherwise it sets the first threshold and preloads an ad. OnEnable and OnDisable
 * attach and detach the close and left-application handlers once each. StartDelayToShowAd arms a
 * one-second countdown that Update runs down before calling ShowAd. ShowAd blocks UI input through
 * the NGUIHelper mask, and the close handler unblocks it unless a popup is open, then loads the
 * next ad.
 */
using System;
using Fenrivel.Admob;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel.HUD
{
	public class NewMainMenuAdmobInterstitialManager : EventMonoBehavior
	{
        /// <summary>
        /// Plays between ads, and also the offset to the first ad; with play count 5 and a value of
        /// 1, the first ad shows at play count 6.
        /// </summary>
        [SerializeField]
        private int 						_showAfterPlayGames = 1;

		private PlayerProfile 				_playerProfile;
		/// <summary>
		/// Static, so the threshold carries over to later instances of this component; 0 means it
		/// has not been set yet.
		/// </summary>
		private static int 					_nextSessionForShow = 0;
		private NGUIHelper					_nguiHelper;
		/// <summary>
		/// Seconds left before ShowAd runs; 0 or less means nothing is pending.
		/// </summary>
		private float						_showDelay;
		/// <summary>
		/// Keeps the handlers from being added twice, or removed when they were never added.
		/// </summary>
		private bool						_hasRegisterEvents;



		private BRINERIOAdmobInterstitial GetAdmobInterstitial()
		{
			return FindObjectOfType (typeof(BRINERIOAdmobInterstitial)) as BRINERIOAdmobInterstitial;
		}


		public void StartDelayToShowAd()
		{
			_showDelay = 1;
		}


		void Start()
		{
			if (_playerProfile == null)
			{
				_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			}

			// Destroy(this) removes only this component, and the return skips event setup and ad
			// loading.
			if (ApplicationFactory.ShouldDisableAd() == true)
			{
				Destroy(this);
				return;
			}

			InitializeEventClient();

		    // Only the first Start sets the threshold; later instances keep the value that ShowAd
		    // has advanced.
		    if (_nextSessionForShow == 0)
		    {
		        _nextSessionForShow = _playerProfile.m_playCount + _showAfterPlayGames;
		    }

			BRINERIOAdmobInterstitial brinerio = GetAdmobInterstitial();
			if (!brinerio.m_interstitial.IsLoaded())
			{
				brinerio.LoadNewAd();
			}

			_nguiHelper = ApplicationFactory.GetNGUIHelper();
		}


		void OnEnable()
		{
			BRINERIOAdmobInterstitial brinerio = GetAdmobInterstitial();
			// Unity runs OnEnable before Start, so if no ad object exists yet, nothing is attached
			// until the component is enabled again.
			if (brinerio != null && brinerio.m_interstitial != null && !_hasRegisterEvents)
			{
				_hasRegisterEvents = true;

				brinerio.m_interstitial.AdClosed += OnAdClosed;
				brinerio.m_interstitial.AdLeftApplication += OnAdLeftApplication;
			}
		}


		void OnDisable()
		{
			BRINERIOAdmobInterstitial brinerio = GetAdmobInterstitial();
			if (brinerio != null && brinerio.m_interstitial != null && _hasRegisterEvents)
			{
				_hasRegisterEvents = false;

				brinerio.m_interstitial.AdClosed -= OnAdClosed;
				brinerio.m_interstitial.AdLeftApplication -= OnAdLeftApplication;
			}
		}


		private PopupManager GetPopupManager()
		{
			return FindObjectOfType (typeof(PopupManager)) as PopupManager;
		}


		private void OnAdLeftApplication (object obj, EventArgs eventArgs)
		{
			PopupManager popupManager = GetPopupManager();
			// Reverses the EnableUIRecieveMask(false) call from ShowAd, but only when no popup is
			// showing.
			if (popupManager.IsShowAnyPopup() == false)
			{
				_nguiHelper.EnableUIRecieveMask(true);
			}
		}


		private void OnAdClosed(object obj, EventArgs eventArgs)
		{
			SendEvent(EMTBEventType.CLOSE_AD_EVENT);

			PopupManager popupManager = GetPopupManager();
			if (popupManager.IsShowAnyPopup() == false)
			{
				_nguiHelper.EnableUIRecieveMask(true);
			}

			// Loads the next ad right away so one is ready when the next threshold is reached.
			GetAdmobInterstitial().LoadNewAd();
		}


		private void OnAdLoaded(object obj, EventArgs eventArgs)
		{
		}


		private void OnAdOpened(object obj, EventArgs eventArgs)
		{
			
		}


		private void ShowAd()
		{
			// With a threshold of 6 and a step of 1, play count 6 shows the ad and moves the
			// threshold to 7.
			if (ApplicationFactory.ShouldDisableAd() == false && _playerProfile.m_playCount >= _nextSessionForShow)
			{
				_nguiHelper.EnableUIRecieveMask (false);
				_nextSessionForShow += _showAfterPlayGames;
				GetAdmobInterstitial().ShowAd();
			}
		}


		void Update()
		{
			if (_showDelay > 0)
			{
				_showDelay -= Time.deltaTime;
				// Fires once when the countdown crosses zero; later frames skip because _showDelay
				// is no longer positive.
				if (_showDelay <= 0)
				{
					ShowAd();
				}
			}
		}
	}
}
