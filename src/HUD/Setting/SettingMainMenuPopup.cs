/*
 * Settings popup that edits the shared GameSetting in place. Each widget handler writes straight
 * into _gameSetting, and Setting takes a snapshot into _cachGameSetting each time the popup opens.
 * OK saves the live values to local storage, and Cancel copies the snapshot back. Graphic level
 * and input type are shown as localized labels and mapped to and from their enums through paired
 * dictionaries built in OnInitialize. The popup also follows online login events and IAP restores
 * to refresh the Facebook logout button and the ad flag.
 */
using System.Collections;
using System.Collections.Generic;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.Online;
using Fenrivel.Setting;
using Fenrivel.Scene;
using Fenrivel.IGP.IAP;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.BikePlayer.Profile;
using UnityEngine;

namespace Fenrivel.HUD.Setting
{
	public class SettingMainMenuPopup : Popup
	{
		public UISlider				m_musicVolume;
		public UISlider				m_soundEffectVolume;
		public UIPopupList			m_graphicSettingPopup;
		public UICheckbox			m_musicCheckBox;
		public UICheckbox			m_soundEffectCheckBox;
		public UIPopupList			m_inputSettingPopup;

		public GameObject			m_creditHUD;
		public GameObject			m_graphicSettingHUD;
		public GameObject			m_soundSettingHUD;
		public GameObject			m_inputSettingHUD;

		public ButtonCallBack		m_okButtonPress;
		public ButtonCallBack		m_cancleButtonPress;
		public ButtonCallBack		m_creditButtonPress;
		public ButtonCallBack		m_facebookLogoutButton;
		public ButtonCallBack		m_privacyPolicyButton;
		public ButtonCallBack		m_openRedeemCodeSubmitButton;
		public ButtonCallBack		m_restoreTransaction;
		public ButtonCallBack		m_openEventLeaderboardButton;
		[SerializeField] private UICheckbox				_alwaysShowControlScreenCheckBox;
		[SerializeField] private UICheckbox				_recordReplayVideoCheckBox;
		private GameSetting			_gameSetting;
		private GameSetting			_cachGameSetting;
		private GameOnlineManager	_gameOnlineManager;
		private IIAPProvider		_iapManager;
		
		public AudioClip			m_windowPopupAudioClip;
		
		/// <summary>
		/// Paired maps between localized labels and enum values. The popup lists show the labels,
		/// so handlers look up the picked label to get the enum back; the GamePad label stands for
		/// EInputType.HUD.
		/// </summary>
		private Dictionary<string, EGraphicLevel> _stringToGraphicLevel;
		private Dictionary<EGraphicLevel, string> _graphicLevelToString;
		
		private Dictionary<string, EInputType>	_stringToInputType;
		private Dictionary<EInputType, string>	_inputTypeToString;

		protected override void 	OnInitialize ()
		{
			// Keys are translated texts, so two equal translations would make this initializer
			// throw on the duplicate key.
			_stringToGraphicLevel = new Dictionary<string, EGraphicLevel> ()
			{
				{GameLocalizationManager.GetTranslateText("Low"), EGraphicLevel.LOW},
				{GameLocalizationManager.GetTranslateText("Medium"), EGraphicLevel.MEDIUM},
				{GameLocalizationManager.GetTranslateText("High"), EGraphicLevel.HIGH}
			};
			
			_graphicLevelToString = new Dictionary<EGraphicLevel, string>();
			
			// The reverse map is filled from the forward one, so both hold the same pairs.
			foreach(KeyValuePair<string, EGraphicLevel> item in _stringToGraphicLevel)
				_graphicLevelToString.Add(item.Value, item.Key);
			
			//graphic setting setup
			m_graphicSettingPopup.items = new List<string>(_stringToGraphicLevel.Keys);
			
			//input setting setup
			_stringToInputType = new Dictionary<string, EInputType>()
			{
				{GameLocalizationManager.GetTranslateText("Tilting"), EInputType.TILTING},
				{GameLocalizationManager.GetTranslateText("GamePad"), EInputType.HUD},
			};
			
			_inputTypeToString = new Dictionary<EInputType, string>();
			
			foreach(KeyValuePair<string, EInputType> item in _stringToInputType)
				_inputTypeToString.Add(item.Value, item.Key);
			
			m_inputSettingPopup.items = new List<string>(_stringToInputType.Keys);
			
			//other member
			_gameSetting = ApplicationFactory.GetGameSetting ();
			// Snapshot used by Cancel; Setting refreshes it on each later open.
			_cachGameSetting = _gameSetting.Clone ();
			
			_gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
			_gameOnlineManager.me_onFinishedLogOut += OnGameOnlineLogout;
			_gameOnlineManager.me_onFinishedLogIn += OnGameOnlineLogin;

			_iapManager = ApplicationFactory.GetIAPManager ();
			_iapManager.me_onRestoreTransaction += OnTransactionRestored;

			//initialize ui
			InitializeUI(_gameSetting);
			
			//attach ui reaction
			m_okButtonPress.m_OnPress = OnOKButtonPress;
			m_cancleButtonPress.m_OnPress = OnCancleButtonPress;
			m_creditButtonPress.m_OnClick = OnCreditButtonClick;


			// The checkbox reports clicks through its ButtonCallBack; without that component, the
			// always-show-controls option is never written back.
			ButtonCallBack checkboxCallBackCompo = _alwaysShowControlScreenCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;

			if(checkboxCallBackCompo != null)
			{
				checkboxCallBackCompo.m_OnClick = OnControlCheckBoxClick;
			}

			// When Everyplay cannot record, the replay checkbox is hidden and gets no handler.
			if( Everyplay.IsRecordingSupported() )
			{
				checkboxCallBackCompo = _recordReplayVideoCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;

				if(checkboxCallBackCompo != null)
				{
					checkboxCallBackCompo.m_OnClick = OnVideoReplayCheckBoxClick;
				}
			}
			else
			{
				_recordReplayVideoCheckBox.gameObject.SetActive(false);
			}

			if(m_facebookLogoutButton != null)
			{
				m_facebookLogoutButton.m_OnClick += OnLogoutClick;
			}

			if(m_privacyPolicyButton != null)
			{
				m_privacyPolicyButton.m_OnClick += OnPrivacyPolicyClick;
			}

			// The event leaderboard and restore transaction buttons are hidden whenever they are
			// assigned.
			if(m_openEventLeaderboardButton != null)
			{
				m_openEventLeaderboardButton.gameObject.SetActive(false);
			}

			if(m_openRedeemCodeSubmitButton != null)
			{
				m_openRedeemCodeSubmitButton.m_OnClick += OnOpenRedeemItemClick;
			}
			
			if(m_restoreTransaction != null)
			{
				m_restoreTransaction.gameObject.SetActive(false);
			}
		}
		
		private void InitializeUI(GameSetting gameSetting)
		{
			// Reads the _gameSetting field. Only LOW, MEDIUM and HIGH, and TILTING and HUD, have
			// labels, so any other stored value makes these lookups throw KeyNotFoundException.
			m_graphicSettingPopup.selection = _graphicLevelToString[_gameSetting.m_graphicsSetting.m_currentGraphicLevel];
			m_inputSettingPopup.selection = _inputTypeToString[_gameSetting.m_inputSetting.m_inputType];
			// A checked box means sound is on, the inverse of the stored mute flags.
			m_musicCheckBox.isChecked = !_gameSetting.m_audioSetting.m_muteMusic;
			m_soundEffectCheckBox.isChecked = !_gameSetting.m_audioSetting.m_muteSoundEffect;
			m_musicVolume.sliderValue = _gameSetting.m_audioSetting.m_baseMusicVolume;
			m_soundEffectVolume.sliderValue = _gameSetting.m_audioSetting.m_baseSoundEffectVolume;
		}
		
		private void AttachUIEvent()
		{
			m_musicVolume.onValueChange += OnMusicVolumeChange;
			m_soundEffectVolume.onValueChange += OnSoundEffectVolumeChange;
			m_graphicSettingPopup.onSelectionChange += OnGraphicsSettingChange;
			m_musicCheckBox.onStateChange += OnTurnMusic;
			m_soundEffectCheckBox.onStateChange += OnMuteSoundEffect;
			m_inputSettingPopup.onSelectionChange += OnInputSettingChange;
		
		}
		
		private void DetachUIEvent()
		{
			m_musicVolume.onValueChange -= OnMusicVolumeChange;
			m_soundEffectVolume.onValueChange -= OnSoundEffectVolumeChange;
			m_graphicSettingPopup.onSelectionChange -= OnGraphicsSettingChange;
			m_musicCheckBox.onStateChange -= OnTurnMusic;
			m_soundEffectCheckBox.onStateChange -= OnMuteSoundEffect;
			m_inputSettingPopup.onSelectionChange -= OnInputSettingChange;
		}
		
		/// <summary>
		/// The first call fetches the setting and clones it; later calls copy the current values
		/// into the existing snapshot. Cancel therefore undoes only changes made since this open:
		/// for example, a volume saved at 0.8 and moved to 0.3 goes back to 0.8.
		/// </summary>
		public override void Setting (params object[] input )
		{
			//setting data
			if(_gameSetting == null || _cachGameSetting == null)
			{
				_gameSetting 		= ApplicationFactory.GetGameSetting();
				_cachGameSetting	= _gameSetting.Clone();
			}
			else
			{
				_cachGameSetting.CopySetting(_gameSetting);			
			}
			
			//initialize ui
			InitializeUI(_gameSetting);
			
			//attach ui reaction
			AttachUIEvent();
			
			// The object is activated first because Unity cannot start the coroutine below on an
			// inactive object; each open then starts on the settings page with credits hidden.
			gameObject.SetActive(true);
			
			m_creditHUD.SetActive(false);
			m_graphicSettingHUD.SetActive(true);
			m_inputSettingHUD.SetActive(true);
			m_soundSettingHUD.SetActive(true);

			// The Facebook logout button is refreshed one frame after opening, through the
			// coroutine's yield return null.
			StartCoroutine(DelayUpdateFacebookLogoutButton());

			_alwaysShowControlScreenCheckBox.isChecked	= _gameSetting.m_inputSetting.m_alwaysShowControlScreen;
			_recordReplayVideoCheckBox.isChecked		= _gameSetting.m_otherSetting.m_everyplayEnabled;
			
			// Sends a GameAnalytics design event each time the popup opens.
			GameAnalyticsSDK.Events.GA_Design.NewEvent("Open:Setting");
		}
		
		private IEnumerator DelayUpdateFacebookLogoutButton()
		{
			yield return null;
			UpdateFacebookLogoutButton();
		}

		private void OnVideoReplayCheckBoxClick()
		{
			// The click handler reads isChecked to store the checkbox's current state.
			_gameSetting.m_otherSetting.m_everyplayEnabled = _recordReplayVideoCheckBox.isChecked;
		}

		private void OnControlCheckBoxClick()
		{
			_gameSetting.m_inputSetting.m_alwaysShowControlScreen = _alwaysShowControlScreenCheckBox.isChecked;
		}
		
		private void OnChangeLanguageClick()
		{
			Application.LoadLevel (SceneCollection.ChoosingLanguageScene);
		}
		
		private void OnCreditButtonClick()
		{
			// Credits toggle, and graphic and sound take the opposite state, but input flips from
			// its own state. After Setting they start opposite, so clicks keep them in step. For
			// example, on open credits are off and input is on; after one click credits are on and
			// the other three are off.
			m_creditHUD.SetActive(!m_creditHUD.activeSelf);
			m_graphicSettingHUD.SetActive(!m_creditHUD.activeSelf);
			m_soundSettingHUD.SetActive(!m_creditHUD.activeSelf);
			m_inputSettingHUD.SetActive(!m_inputSettingHUD.activeSelf);
		}
		
		private void OnMusicVolumeChange(float volume)
		{
			_gameSetting.m_audioSetting.m_baseMusicVolume = volume;
		}
		
		private void OnMasterVolumeChange(float volume)
		{
			_gameSetting.m_audioSetting.m_masterVolume = volume;
		}
		
		private void OnSoundEffectVolumeChange(float volume)
		{
			_gameSetting.m_audioSetting.m_baseSoundEffectVolume = volume;
		}
		
		private void OnGraphicsSettingChange(string setting)
		{
			// The label must be a key of _stringToGraphicLevel, or the lookup throws.
			_gameSetting.m_graphicsSetting.m_currentGraphicLevel = _stringToGraphicLevel[setting];
		}
		
		private void OnTurnMusic(bool turnOn)
		{
			//if checkbox is turn on means mute option is turn off
			_gameSetting.m_audioSetting.m_muteMusic = !turnOn;
		}
		
		private void OnMuteSoundEffect(bool turnOn)
		{
			//if checkbox is turn on means mute option is turn off
			_gameSetting.m_audioSetting.m_muteSoundEffect = !turnOn;
		}
		
		private void OnInputSettingChange(string setting)
		{
			Debug.Log("Change Setting:" + setting);
			// Looks up the picked localized label, and an unknown label throws.
			_gameSetting.m_inputSetting.m_inputType = _stringToInputType[setting];
		}
		
		private void OnOKButtonPress(bool isPress)
		{
			// The handlers already wrote every change into _gameSetting, so OK only persists it
			// before hiding.
			_gameSetting.SaveToLocalStorage();
			
			Hide ();
		}
		
		private void OnCancleButtonPress(bool isPress)
		{
			// Stops the widget handlers, then overwrites the live setting with the snapshot,
			// undoing every change made since Setting.
			DetachUIEvent();
			
			_gameSetting.CopySetting(_cachGameSetting);
			
			Hide ();
		}
		
		private void OnPrivacyPolicyClick()
		{
			Application.OpenURL("http://www.studio.example/privacypolicy");
		}
		
		private void OnOpenRedeemItemClick()
		{
			pm_popUpManager.ShowPopup(typeof(RedeemCodeSubmitPopup));
		}
		
		private void OnEventLeaderboardClick()
		{
			pm_popUpManager.ShowPopup(typeof(EventLeaderboardPopup));
		}

		private void OnRestoreTransactionClick()
		{
			if (_iapManager != null)
			{
				_iapManager.RestoreTransaction();
			}
		}

		private void OnTransactionRestored(bool result)
		{
			// Shows a message popup with one of two text keys chosen by result, then recomputes
			// whether ads are disabled on the local profile.
			string text = result ? "TransactionRestoredSuccess" : "TransactionRestoredFailed";
			pm_popUpManager.ShowPopup(typeof(MessagePopUp), text, true);
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			profile.m_adDisabled = ApplicationFactory.ShouldDisableAd();
		}

		private void OnLogoutClick()
		{
			// This logout only loads the title scene and does not call LogOut itself.
			Application.LoadLevel(SceneCollection.TitleScene);
		}

		private void OnGameOnlineLogout()
		{
			UpdateFacebookLogoutButton();
		}

		private void OnGameOnlineLogin(GameOnlineManager.ELoginSystem loginSystem)
		{
			UpdateFacebookLogoutButton();
		}

		private void UpdateFacebookLogoutButton()
		{
			if (m_facebookLogoutButton != null)
			{
				// The button is visible only while the online manager reports m_logInCompleted,
				// and is skipped when it is not assigned.
				m_facebookLogoutButton.gameObject.SetActive(_gameOnlineManager.m_logInCompleted);
			}
		}

		private void OnDestroy()
		{
			// Unsubscribes what OnInitialize hooked on the online and IAP managers.
			_gameOnlineManager.me_onFinishedLogOut -= OnGameOnlineLogout;
			_gameOnlineManager.me_onFinishedLogIn -= OnGameOnlineLogin;
			_iapManager.me_onRestoreTransaction -= OnTransactionRestored;
		}
	}
}
