/*
 * Drives a sequence of login popups: a wait message, the success popup, warnings for an account
 * already logged in or a failed login, and the login prompt. StartLoginPopupSequence shows the
 * wait popup, and Update times how long it stays up, forcing a decision at 60 seconds. Popup
 * callbacks lead back to EvaluateShouldWeFinishLogin, which either closes the login popups and
 * resets state, or shows the login prompt again while one is present. Profile results that arrive
 * during the already-logged-in warning are cached and replayed when that warning hides. The
 * constructor registers this object with the online manager.
 */
using UnityEngine;
using Fenrivel.Utility;
using Fenrivel.Factory;
using System;
using Fenrivel.Setting;
using Fenrivel.Facebook;
using Fenrivel.AWS;
using Fenrivel.Online;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Facebook;

namespace Fenrivel.HUD.Online
{
	public class GameLogInPopupManager
	{
		/// <summary>
		/// Holds one deferred profile result, and a newer arrival overwrites it.
		/// </summary>
		private struct ProfileCache
		{
			public FBRequestError? 	m_error;
			public string			m_userID;
			public Texture2D		m_profilePicture;
			public string			m_profileName;

			public ProfileCache (FBRequestError? error, string userID, Texture2D profilePicture, string profileName)
			{
				m_error 			= error;
				m_userID 			= userID;
				m_profilePicture 	= profilePicture;
				m_profileName		= profileName;
			}
		}

		private PopupManager				 	_popupManager;
		private OtherSetting				 	_otherSetting;
		private GameOnlineManager				_gameOnlineManager;
		private AWSElasticBeanStalk				_awsElasticBeanstalk;
		private bool					     	_callLoginYet;
		private float						 	_waitTime;
		private bool							_isStartingFBPopup;
		private bool						 	_isShowAlreadyLoginWarning;
		private ProfileCache? 					_profileCache;
		private bool							_haveLoginCanclePopup;
		private bool							_isUserCancle;
		private GameLoginMessagePopup 			_messagePopup;

		public GameLogInPopupManager (OtherSetting otherSetting, 
		                              PopupManager popupManager, 
		                              GameOnlineManager gameOnlineManager, 
		                              AWSElasticBeanStalk awsElasticBeanstalk)
		{
			_otherSetting 			= otherSetting;
			_popupManager 			= popupManager;
			_gameOnlineManager 		= gameOnlineManager;
			_awsElasticBeanstalk	= awsElasticBeanstalk;

			_gameOnlineManager.SetGameLogInPopupManager(this);

			_profileCache = null;
			Reset();
		}
		
		public event Action<EFBLoginResult> me_onFBLoginResult;

		private bool ShouldWeFinishLogin ()
		{
			// Finishing is due when login completed, when the wait popup has been up for 60
			// seconds or more, or when the login panel setting is off while a login prompt is
			// present.
			return _gameOnlineManager.m_logInCompleted || (IsShowWaitPopup() && IsWaitingTooLong()) || (!(_otherSetting.m_showFBLoginPanel) && _popupManager.HavePopupType(typeof(GameLoginPopup)));
		}

		private bool IsWaitingTooLong ()
		{
			return (_waitTime >= 60);
		}
		
		private bool IsShowWaitPopup ()
		{
			return _messagePopup != null && _messagePopup.m_show && _messagePopup.m_message == GameLocalizationManager.GetTranslateText("PleaseWait");
		}
		
		private void EvaluateShouldWeFinishLogin ()
		{
			if(ShouldWeFinishLogin())
			{
				// The success popup is hidden first if it is the current popup, then one more hide
				// runs if any login-related popup is still shown.
				if (_popupManager.m_currentShowPopupType == typeof(GameLoginSuccessPopup))
					_popupManager.HideLastPopup();
				
				if(_popupManager.IsShow(typeof(GameLoginPopup)) || 
				   _popupManager.IsShow(typeof(GameLoginSuccessPopup)) || 
				   _popupManager.IsShow(typeof(GameLoginMessagePopup)) || 
				   _popupManager.IsShow(typeof(GameLoginWarningPopup)))
					_popupManager.HideLastPopup();

				Reset();
			}
			else if(_popupManager.HavePopupType(typeof(GameLoginPopup)))
			{
				// Otherwise the prompt is shown again with no login action, and its cancel handler
				// saves the preference and evaluates again.
				System.Action onLogin				= null;
				System.Action onHideWhenCancle		= OnHideWhenCancleLogin;
				
				_popupManager.ShowPopup(typeof(GameLoginPopup), onLogin, onHideWhenCancle);
			}
		}

		public void StartLoginPopupSequence ()
		{
			ShowWaitPopup();
		} 
	
		/// <summary>
		/// Leaves _isShowAlreadyLoginWarning and _waitTime untouched. The warning flag is cleared
		/// only when that warning hides.
		/// </summary>
		private void Reset()
		{
			_callLoginYet 				= false;
			_isStartingFBPopup 			= false;
			_isUserCancle				= false;
			_profileCache				= null;
		}
		
		private void ShowWaitPopup()
		{
			// Skipped when the wait popup is already up, so repeated starts do not stack popups.
			if(!IsShowWaitPopup())
			{
				string message = GameLocalizationManager.GetTranslateText("PleaseWait");
				_messagePopup = _popupManager.ShowPopup(typeof(GameLoginMessagePopup)) as GameLoginMessagePopup;
				_messagePopup.Setting(message);
			}
		}

		private void OnFBCompleteInit ()
		{
			// Evaluates only while _isStartingFBPopup is set, and Reset clears that flag.
			if(_isStartingFBPopup)
				EvaluateShouldWeFinishLogin();
		}

		private void OnGetProfilePictureAndProfileName (FBRequestError? error, string userID, Texture2D profilePicture, string profileName)
		{
			// During the already-logged-in warning, the result is cached for
			// OnAlreadyLoginWarningHide to replay.
			if(_isShowAlreadyLoginWarning)
			{
				_profileCache = new ProfileCache(error , userID , profilePicture, profileName);
				return;
			}
			
			// A result without an error shows nothing. Only an error opens a warning, and hiding
			// that warning continues the flow.
			if(!error.HasValue)
				return;

			System.Action onPopupWarningHide = OnPopupWarningHide;

			_popupManager.ShowPopup(typeof(GameLoginWarningPopup) , error.Value.ToString() , onPopupWarningHide);
		}
		
		public void ShowFinishedLogInPopUp ()
		{
			// Closing the success popup calls EvaluateShouldWeFinishLogin.
			System.Action onCloseFinishedLogInPopup = EvaluateShouldWeFinishLogin;

			_popupManager.ShowPopup(typeof(GameLoginSuccessPopup), _gameOnlineManager.GetUserPicture() , _gameOnlineManager.GetUserName() , onCloseFinishedLogInPopup);
		
		}

		public void ShowAlreadyLogInPopUp ()
		{
			_isShowAlreadyLoginWarning = true;
			
			System.Action onPopupAlreadyLoginWarningHide = OnAlreadyLoginWarningHide;
			_popupManager.ShowPopup(typeof(GameLoginWarningPopup), "This account have already Login from other place." , onPopupAlreadyLoginWarningHide);
		}
		
		public void ShowFailedLogInPopUp (string errorMsg)
		{
			System.Action onHideAfterWarning = OnHideWhenLoginFailed;
			_popupManager.ShowPopup(typeof(GameLoginWarningPopup), "Login Failed:" + errorMsg, onHideAfterWarning);
		}

		private void OnAlreadyLoginWarningHide ()
		{
			_isShowAlreadyLoginWarning = false;
			
			if(_profileCache.HasValue)
			{
				ProfileCache cache 	 = _profileCache.Value;
				OnGetProfilePictureAndProfileName(cache.m_error , cache.m_userID , cache.m_profilePicture, cache.m_profileName);
				_profileCache = null;
			}			
		}
		
		private void OnHideWhenLoginFailed ()
		{			
			EvaluateShouldWeFinishLogin();
		}

		private void OnHideWhenCancleLogin ()
		{
			// Cancelling turns the login panel setting off and saves it, which makes
			// ShouldWeFinishLogin true while a login prompt is present.
			_isUserCancle 					= true;
			
			_otherSetting.m_showFBLoginPanel = false;
			_otherSetting.SaveSettingToLocalStorage();

			EvaluateShouldWeFinishLogin();
		}

		private void OnPopupWarningHide ()
		{
			// After an error warning, the login prompt is offered again if one exists; otherwise
			// the flow is evaluated.
			if(_popupManager.HavePopupType(typeof(GameLoginPopup)))
			{
				System.Action onLogin				= null;
				System.Action onHideWhenCancle		= OnHideWhenCancleLogin;
				
				_popupManager.ShowPopup(typeof(GameLoginPopup), onLogin, onHideWhenCancle);
			}
			else
				EvaluateShouldWeFinishLogin();
		}

		public void OnDestroy ()
		{
			me_onFBLoginResult = null;
		}

		public void Update ()
		{
			if(IsShowWaitPopup())
			{
				// _waitTime grows only while the wait popup shows and is zeroed otherwise. For
				// example, at 60 frames per second it reaches 60 after about 3600 frames, and
				// evaluation then runs every frame until the popup closes.
				_waitTime += Time.deltaTime;
				
				if(IsWaitingTooLong())
				{
					EvaluateShouldWeFinishLogin();
				}
			}
			else
				_waitTime = 0;
		}
	}
}
