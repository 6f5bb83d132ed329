/*
 * Shows the signed-in player's name and picture, a loading panel while the profile is not ready,
 * and the logout buttons. Initialize stores the online manager, draws the panel once and
 * subscribes to its login, logout and failed-login events; each event redraws through SetPanel
 * from the manager's current state. OnDestroy unsubscribes those three events.
 */
using System;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.MainMenu
{
	public class MainMenuProfilePanel : MonoBehaviour
	{
		public UILabel m_profileLabel;
		public UITexture m_profilePicture;
		public GameObject m_loadingPanel;
		public GameObject m_pictureAndNamePanel;
		public GameObject m_profilePanel;
		[SerializeField] private ButtonCallBack _fbLogoutCallback;
		[SerializeField] private ButtonCallBack _gpLogoutCallback;
		[SerializeField] private ButtonCallBack _gpLogoutAndUnbindCallback;

		public System.Action me_onLogin;
		public System.Action me_onLogout;
		public int m_nameLength = 15;

		private GameOnlineManager _gameOnlineManager;
		/// <summary>
		/// Picture shown while the user has none, captured at Start from the texture set up in the
		/// scene.
		/// </summary>
		private Texture _defaultProfilePicture;
		
		string GetASCIIString(string msg)
		{
			var encoding = System.Text.Encoding.ASCII;
			byte[] encodedBytes = encoding.GetBytes(msg);
			return encoding.GetString(encodedBytes);
		}
		
		// Use this for initialization
		void Start ()
		{
			_defaultProfilePicture = m_profilePicture.mainTexture;
		}
		
		public void Initialize(GameOnlineManager gameOnlineManger)
		{
			_gameOnlineManager = gameOnlineManger;

			SetPanel(_gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_FACEBOOK),
			         _gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_GOPLAY),
			         _gameOnlineManager.IsProfileReadyYet());
			_gameOnlineManager.me_onFinishedLogIn += OnFinishedLogIn;
			_gameOnlineManager.me_onFinishedLogOut += OnFinishedLogOut;
			_gameOnlineManager.me_onFailedLogIn += OnFailedLogIn;
			_gpLogoutCallback.m_OnClick += OnGPLogoutClick;
			_gpLogoutAndUnbindCallback.m_OnClick += OnGPLogoutAndUnbindClick;
		}
		
		void SetPanel(bool isFBLogin, bool isGPLogin, bool isProfileReady)
		{
			// The Facebook logout button is hidden on every redraw, and profile content shows only
			// under an ELS_GOPLAY login.
			_fbLogoutCallback.gameObject.SetActive(false);
			m_profilePanel.SetActive(isGPLogin);
			
			if(isGPLogin == true)
			{
				if(isProfileReady == true)
				{
					m_pictureAndNamePanel.SetActive(true);
					m_loadingPanel.SetActive(false);
					
					String name = _gameOnlineManager.GetUserName();
					
					// With m_nameLength 15, a 20-letter name becomes its first 12 letters plus
					// "...", 15 characters in all; m_nameLength must be at least 3 or Substring
					// throws.
					if(name.Length > m_nameLength)
						name = name.Substring(0, m_nameLength - 3) + "...";
					
					m_profileLabel.text = name;

					// Falls back to the default picture so that a previous user's picture does not
					// stay on screen.
					if (_gameOnlineManager.GetUserPicture() != null)
						m_profilePicture.mainTexture = _gameOnlineManager.GetUserPicture ();
					else
						m_profilePicture.mainTexture = _defaultProfilePicture;
				}
				else
				{
					// The profile is not ready yet, so name and picture are hidden and the loading
					// panel shows until a later event redraws.
					m_pictureAndNamePanel.SetActive(false);
					m_loadingPanel.SetActive(true);
				}
			}

			// The unbind-and-logout button appears only when both ELS_GOPLAY and ELS_FACEBOOK
			// logins are active.
			_gpLogoutAndUnbindCallback.gameObject.SetActive(isGPLogin && isFBLogin);
			_gpLogoutCallback.gameObject.SetActive(isGPLogin);
		}
		
		private void OnFBLogoutClick()
		{
			_gameOnlineManager.LogOut(GameOnlineManager.ELoginSystem.ELS_FACEBOOK);
		}
		
		private void OnFBLoginClick()
		{
			_gameOnlineManager.LogOut(GameOnlineManager.ELoginSystem.ELS_FACEBOOK);
		}
		
		private void OnGPLogoutClick()
		{
			_gameOnlineManager.LogOut(false);
		}
		
		private void OnGPLogoutAndUnbindClick()
		{
			// Same logout as OnGPLogoutClick, but passes true; this is the handler wired to the
			// unbind button.
			_gameOnlineManager.LogOut(true);
		}
		
		private void OnLogout()
		{
			SetPanel(false, false, false);
		}
		
		/// <summary>
		/// Ignores which system finished and rebuilds the panel from the full login state.
		/// </summary>
		private void OnFinishedLogIn(GameOnlineManager.ELoginSystem loginSystem)
		{
			SetPanel(_gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_FACEBOOK),
			         _gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_GOPLAY),
			         _gameOnlineManager.IsProfileReadyYet ());
		}
		
		private void OnFinishedLogOut()
		{
			SetPanel(_gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_FACEBOOK),
			         _gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_GOPLAY),
			         _gameOnlineManager.IsProfileReadyYet ());
		}
		
		private void OnFailedLogIn()
		{
			SetPanel(_gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_FACEBOOK),
			         _gameOnlineManager.IsLoginBySystem(GameOnlineManager.ELoginSystem.ELS_GOPLAY),
			         _gameOnlineManager.IsProfileReadyYet ());
		}
		
		private void OnDestroy()
		{
			me_onLogin = null;
			me_onLogout = null;
			
			_gameOnlineManager.me_onFinishedLogIn -= OnFinishedLogIn;
			_gameOnlineManager.me_onFinishedLogOut -= OnFinishedLogOut;
			_gameOnlineManager.me_onFailedLogIn -= OnFailedLogIn;
		}
	}
}
