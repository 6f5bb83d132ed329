/*
 * Popup for logging in or registering with a user name and password. Two toggle buttons switch
 * mode, and the referral field is shown only for registration. OK passes the inputs to the
 * manager's login or register call, Cancel logs out, and both then hide the popup. Results come
 * back later through the manager's events, not here.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Online;
using Fenrivel.GoPlay;

namespace Fenrivel.HUD {
	/// <summary>
	/// GToken login popup.
	/// </summary>
	public class GTokenLoginPopup : Popup {
		[SerializeField]
		private ButtonCallBack _okButtonCallback;
		[SerializeField]
		private ButtonCallBack _cancelButtonCallback;
		[SerializeField]
		private ButtonCallBack _loginToggleButtonCallback;
		[SerializeField]
		private ButtonCallBack _registerToggleButtonCallback;
		[SerializeField]
		private UIInput _userNameInput;
		[SerializeField]
		private UIInput _passwordInput;
		[SerializeField]
		private UIInput _referralInput;
		
		#region implemented abstract members of Popup
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			
			_okButtonCallback.m_OnClick += OnOkButtonClick;
			_cancelButtonCallback.m_OnClick += OnCancelButtonClick;
			_loginToggleButtonCallback.m_OnClick += OnToggleButtonClick;
			_registerToggleButtonCallback.m_OnClick += OnToggleButtonClick;
		}

		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			
			// Cleared whenever Setting is applied, so earlier entries do not carry over.
			_userNameInput.text = string.Empty;
			_passwordInput.text = string.Empty;
			_referralInput.text = string.Empty;
		}
		#endregion
		
		private bool IsInLogInState() {
			UICheckbox loginCheckbox = _loginToggleButtonCallback.GetComponent<UICheckbox>();
			if (loginCheckbox != null) {
				return loginCheckbox.isChecked;
			}
			// With no checkbox on the login toggle, the popup acts in login mode.
			return true;
		}
		
		private void OnToggleButtonClick() {
			// Both toggles share this handler, which reads the login checkbox, so the referral
			// field follows whichever mode is now selected.
			_referralInput.gameObject.SetActive(!IsInLogInState());
		}

		private void OnOkButtonClick() {
			SeaGameOnlineManager gameOnlineManager = ApplicationFactory.GetGameOnlineManager() as SeaGameOnlineManager;
			if (gameOnlineManager != null) {
				GoPlayManager goPlayManager = gameOnlineManager.m_goPlayManager;
				if (goPlayManager != null) {
					if (IsInLogInState()) {
						goPlayManager.Login(_userNameInput.text, _passwordInput.text);
					} else {
						// Email, nickname and gender take their defaults; an empty referral box
						// passes an empty string, not null.
						goPlayManager.Register(_userNameInput.text, _passwordInput.text, referal: _referralInput.text);
					}
				}
			}

			// The popup hides even when no manager was found and nothing was sent.
			Hide();
		}
	
		private void OnCancelButtonClick() {
			GameOnlineManager gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
			if (gameOnlineManager != null) {
				gameOnlineManager.LogOut(false);	
			}
			
			Hide();
		}
	}
}
