/*
 * Sets up the main menu: wires the settings button, initializes the popup manager, builds the
 * weekly summary flag when enabled and the new-version notice, and hands the online manager to the
 * profile panel. Each frame, Update shows the last-week summary popup when its flag asks for it
 * and the screen is free, then polls the version notice. OnDestroy removes the
 * BundleVersionChecker component that Awake found.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.AWS;
using Fenrivel.Online;
using Fenrivel.Setting;
using Fenrivel.GameLocalization;
using Fenrivel.Scene;
using Fenrivel.Version;
using Fenrivel.Level;
using Fenrivel.HUD.Loading;
using JsonFx.Json;
using System;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.HUD.Online;
using Fenrivel.HUD.Setting;

namespace Fenrivel.HUD.MainMenu
{
	public class MainMenuHUD : MonoBehaviour
	{
		
		public PopupManager					m_popupManager;
		public ButtonCallBack				m_setting;
		public MainMenuProfilePanel			m_profilePanel;
		public LoadingSceneHUD				m_loadingSceneHUD;
		public AudioClip					m_popingUpAudioClip;

		/// <summary>
		/// When false, _summaryLastWeekFlag stays null and Update never shows the summary popup.
		/// </summary>
		[SerializeField] private bool				_doSummaryLastWeek;
		private GameOnlineManager					_gameOnlineManager;
		private SummaryLastWeekFlag					_summaryLastWeekFlag;
		private GameLogInPopupManager				_gameLogInPopupManager;
		private NewVersionNotice					_newVersionNotice;
		private BundleVersionChecker				_bundleVersionChecker;

		private void Awake()
		{
			m_setting.m_OnPress 		= OnSettingPress;
			m_popupManager.Initialize	();//because I put popup manager after main menu, so It can not call initilize itself.
			
			//initialize member
			_gameOnlineManager			= ApplicationFactory.GetGameOnlineManager();
			AWSElasticBeanStalk beanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
			
			if (_doSummaryLastWeek)
			{
				_summaryLastWeekFlag = new SummaryLastWeekFlag(_gameOnlineManager, beanStalk);
			}
			
			// Stays null when no object carries BundleVersionChecker.TAG, and NewVersionNotice
			// then shows nothing.
			_bundleVersionChecker = null;
			GameObject versionChecker = GameObject.FindGameObjectWithTag(BundleVersionChecker.TAG);
			if(versionChecker != null)
			{
				_bundleVersionChecker = versionChecker.GetComponent(typeof(BundleVersionChecker)) as BundleVersionChecker;
			}
			_newVersionNotice = new NewVersionNotice(_bundleVersionChecker, m_popupManager, m_loadingSceneHUD);
			
			m_profilePanel.Initialize(ApplicationFactory.GetGameOnlineManager());
		}
		
		/// <summary>
		/// Opens the settings popup only on release, with the pop-up sound played at the
		/// sound-effect volume.
		/// </summary>
		private void OnSettingPress(bool isPress)
		{
			if (isPress == false)
			{
				ShowSetting();
			}
		}
		
		private void PlayPopUpSound()
		{
			float vol = ApplicationFactory.GetAudioSetting().m_soundEffectVolume;
			NGUITools.PlaySound(m_popingUpAudioClip, vol, 1);
		}
		
		private void ShowSetting()
		{
			m_popupManager.ShowPopup(typeof(SettingMainMenuPopup));
			PlayPopUpSound();
		}
		
		private void OnFacebookLogout()
		{
			_gameOnlineManager.LogOut(false);
		}
		
		private void OnFacebookLogin()
		{
		}
		
		private void OnDestroy()
		{
			if(_bundleVersionChecker != null)
			{
				// Destroy on a component removes that component, not its GameObject.
				Destroy(_bundleVersionChecker);
			}
		}
		
		private void OnHideSummaryLastWeek()
		{
			if (_summaryLastWeekFlag != null)
			{
				_summaryLastWeekFlag.SetFlagDontLoadSummaryUntilNextWeek();
			}
		}
		
		private void Update()
		{
			// Needs a summary flag that asks to show, no other popup and no scene loading, so the
			// summary never stacks on another popup or a loading screen.
			if (_summaryLastWeekFlag != null &&
				_summaryLastWeekFlag.m_shouldWeShowSummary == true &&
				m_popupManager.IsShowAnyPopup() == false &&
				m_loadingSceneHUD.m_isLoading == false
				&& m_popupManager.IsShow(typeof(SummaryLastWeekWinnerHUD)) == false)
			{
				// The popup gets this callback to run when hidden and then the leaderboard
				// manager, in that order in param.
				Action hiddenButtonCallback = OnHideSummaryLastWeek;
				
				object[] param = new object[]{hiddenButtonCallback, ApplicationFactory.GetOnlineLeaderboardManager()};
				m_popupManager.ShowPopup(typeof(SummaryLastWeekWinnerHUD),  param);
			}
			
			_newVersionNotice.Update();
		}
	}
}
