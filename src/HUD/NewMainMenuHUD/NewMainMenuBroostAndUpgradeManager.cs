/*
 * Drives the pre-run screen by routing every item button to one shared info panel and acting on
 * that panel's single button according to what is shown. Initialize must run first: it fetches the
 * local profile, builds the video ad center and wires every button, and Update and the handlers
 * rely on those fields. _shownUpgrade and _shownBrooster record what the panel shows, and the info
 * button reads them to choose between the ad, the upgrade or the booster toggle.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Brooster;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Controller of the pre-run screen: the stat upgrades, the boosters and the free boost for
	/// watching an ad. A click on an item shows it in the info panel, whose button then buys the
	/// upgrade, picks or drops the booster (its coins are only reserved until the run's summary),
	/// or plays the ad; a watched ad gives a random booster for the next run.
	/// </summary>
	public class NewMainMenuBroostAndUpgradeManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds the booster reward popup stays up, passed to its Setting.
		/// </summary>
		private const float REWARD_POPUP_DURATION = 2.0f;
		private const float AD_CHECK_INTERVAL = 1.0f;

		[SerializeField] private UpgradeAndBroostInfoPanel _infoPanel;
		/// <summary>
		/// Paired with _upgradeInfos by index, so that array needs at least as many entries as
		/// there are buttons.
		/// </summary>
		[SerializeField] private ButtonCallBack[] _upgradeButtons;
		[SerializeField] private UpgradeAndBroostInfo[] _upgradeInfos;
		/// <summary>
		/// Paired with _broosterInfos by index in the same way; UpdateBroosterButtons reads both
		/// arrays with one index.
		/// </summary>
		[SerializeField] private BroosterButton[] _broosterButtons;
		[SerializeField] private BroosterInfo[] _broosterInfos;
		[SerializeField] private ButtonCallBack _watchAdButton;

		private INewMainMenu _newMainMenu;
		private PlayerProfile _playerProfile;
		private NewMainMenuVideoAdCenter _videoAdCenter;
		/// <summary>
		/// At most one of these two is set; both null means the free-boost panel is shown.
		/// </summary>
		private UpgradeAndBroostInfo _shownUpgrade;
		private BroosterInfo _shownBrooster;
		/// <summary>
		/// Starts at zero, so the first Update in the watch-ad state checks the ad at once.
		/// </summary>
		private float _adCheckTime;

		public void Initialize(INewMainMenu newMainMenu)
		{
			_newMainMenu = newMainMenu;
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			_videoAdCenter = new NewMainMenuVideoAdCenter(ApplicationFactory.GetAudioSetting(), ApplicationFactory.GetNGUIHelper());
			_videoAdCenter.me_onRewardBrooster += OnRewardBrooster;

			_infoPanel.AddButtonPressedListener(OnInfoButtonPressed);
			for (int i = 0; i < _upgradeButtons.Length; ++i)
			{
				// Copied into a local so each lambda keeps its own info; capturing i would give
				// every button the value i has after the loop.
				UpgradeAndBroostInfo info = _upgradeInfos[i];
				_upgradeButtons[i].m_OnClick += () => ShowUpgrade(info);
			}
			for (int i = 0; i < _broosterButtons.Length; ++i)
			{
				BroosterInfo info = _broosterInfos[i];
				_broosterButtons[i].GetComponent<ButtonCallBack>().m_OnClick += () => ShowBrooster(info);
			}
			_watchAdButton.m_OnClick += ShowWatchAd;
			UpdateBroosterButtons();
			// The screen opens on the free-boost panel.
			ShowWatchAd();
		}

		/// <summary>
		/// While the free boost is shown, asks once a second whether an ad is ready.
		/// </summary>
		private void Update()
		{
			// The timer is only decreased while the first two tests pass, so time spent on other
			// panels does not count down.
			if (_videoAdCenter != null && _infoPanel.m_state == EUpgradeAndBroosterInfoState.WATCH_AD && (_adCheckTime -= Time.deltaTime) <= 0f)
			{
				_adCheckTime = AD_CHECK_INTERVAL;
				_infoPanel.UpdateWatchAdButton(_videoAdCenter.m_isVideoAvailable);
			}
		}

		private void OnDestroy()
		{
			if (_videoAdCenter != null)
			{
				_videoAdCenter.OnDestroy();
			}
		}

		private void ShowWatchAd()
		{
			_shownUpgrade = null;
			_shownBrooster = null;
			_infoPanel.SetWatchAdInfo(_videoAdCenter.m_isVideoAvailable);
		}

		private void ShowUpgrade(UpgradeAndBroostInfo info)
		{
			_shownUpgrade = info;
			_shownBrooster = null;
			_infoPanel.SetUpgradeAndBroosterInfo(info, GetUpgradeLevel(info.m_upgradeType));
		}

		private void ShowBrooster(BroosterInfo info)
		{
			_shownUpgrade = null;
			_shownBrooster = info;
			_infoPanel.SetBroosterInfo(info, GetBroosterHUDType(info));
		}

		private int GetUpgradeLevel(UpgradeAndBroostInfo.EUpgradeType type)
		{
			if (type == UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY)
			{
				return _playerProfile.m_currentEnergyLevel;
			}
			if (type == UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE)
			{
				return _playerProfile.m_currentScoreLevel;
			}
			// Any type other than energy and score is read as the trick-time level.
			return _playerProfile.m_currentTrickTimeLevel;
		}

		private EBroostInfoHUDType GetBroosterHUDType(BroosterInfo info)
		{
			// An ad reward wins over the player's own pick when both are set.
			if (_playerProfile.IsBroosterAdReward(info.m_broosterType))
			{
				return EBroostInfoHUDType.REWARD;
			}
			return _playerProfile.IsBroosterUserSelected(info.m_broosterType) ? EBroostInfoHUDType.USE : EBroostInfoHUDType.NOT_USE;
		}

		private void UpdateBroosterButtons()
		{
			for (int i = 0; i < _broosterButtons.Length; ++i)
			{
				_broosterButtons[i].SetBroosterInfo(_broosterInfos[i], GetBroosterHUDType(_broosterInfos[i]));
			}
		}

		private void OnInfoButtonPressed()
		{
			if (_infoPanel.m_state == EUpgradeAndBroosterInfoState.WATCH_AD)
			{
				_videoAdCenter.ShowRewardVideo();
			}
			else if (_shownUpgrade != null)
			{
				BuyUpgrade(_shownUpgrade);
			}
			else if (_shownBrooster != null)
			{
				// Pressing the button on a picked booster drops it; otherwise it tries to pick it,
				// and a failed pick reports a lack of coins.
				if (_playerProfile.IsBroosterUserSelected(_shownBrooster.m_broosterType))
				{
					_playerProfile.UnBuyBroosterItem(_shownBrooster.m_priceTier, _shownBrooster.m_broosterType);
				}
				else if (!_playerProfile.BuyBroosterItem(_shownBrooster.m_priceTier, _shownBrooster.m_broosterType))
				{
					_newMainMenu.OnNotEnoughCoins();
				}
				// Redraws the buttons and the panel whichever way the toggle went, so both show
				// the new state.
				UpdateBroosterButtons();
				ShowBrooster(_shownBrooster);
			}
		}

		private void BuyUpgrade(UpgradeAndBroostInfo info)
		{
			bool bought;
			if (info.m_upgradeType == UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY)
			{
				bought = _playerProfile.UpgradeEnergy();
			}
			else if (info.m_upgradeType == UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE)
			{
				bought = _playerProfile.UpgradeScoreItem();
			}
			else
			{
				bought = _playerProfile.UpgradePowerUpTime();
			}

			if (bought)
			{
				// The profile is saved only after a successful upgrade; the panel is then redrawn
				// with the new level.
				_playerProfile.SaveProfile();
				ShowUpgrade(info);
			}
			else
			{
				_newMainMenu.OnNotEnoughCoins();
			}
		}

		/// <summary>
		/// A rewarded booster the player had picked is not paid for, so its reservation is dropped.
		/// </summary>
		private void OnRewardBrooster(BroosterInfo.EBroosterType broosterType)
		{
			_playerProfile.SetBroosterReward(broosterType);
			for (int i = 0; i < _broosterInfos.Length; ++i)
			{
				BroosterInfo info = _broosterInfos[i];
				// Every entry with the rewarded type gets its own popup.
				if (info.m_broosterType == broosterType)
				{
					if (_playerProfile.IsBroosterUserSelected(broosterType))
					{
						_playerProfile.UnBuyBroosterItem(info.m_priceTier, broosterType);
					}
					GetBroosterRewardPopup popup = _newMainMenu.GetPopupManager().ShowPopup(typeof(GetBroosterRewardPopup)) as GetBroosterRewardPopup;
					popup.Setting(info, GameLocalizationManager.GetTranslateText(info.m_broosterName), REWARD_POPUP_DURATION);
				}
			}
			UpdateBroosterButtons();
			// Afterwards the panel returns to the free-boost view, clearing whatever item was
			// shown.
			ShowWatchAd();
		}
	}
}
