/*
 * A login prompt with login and cancel buttons. Setting takes the login action at index 0 and the
 * cancel action at index 1. Login runs its action at once and then hides. Cancel only sets a flag
 * and hides, and its action runs after the hide tween finishes, when the popup is fully closed.
 */
using UnityEngine;
using System;
using Fenrivel.Facebook;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Online
{
	public class GameLoginPopup : Popup
	{
		public ButtonCallBack m_loginButtonCallback;
		public ButtonCallBack m_cancleButtonCallBack;

		private System.Action _onLogin;
		private System.Action _onHideWhenCancle;
		private bool		  _isCancle;
		
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			m_loginButtonCallback.m_OnPress = OnButtonLoginPress;
			m_cancleButtonCallBack.m_OnPress = OnCancleButtonPress;
		}
		
		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			
			_onLogin 			= setting[0] as Action;
			_onHideWhenCancle	= setting[1] as Action;
			_isCancle			= false;
		}

		protected override void  OnTweenScalePopupFinish (UITweener tweener)
		{
			base.OnTweenScalePopupFinish (tweener);

			if(!m_show && _isCancle && _onHideWhenCancle != null)
				_onHideWhenCancle ();
		}

		private void OnButtonLoginPress (bool isPress)
		{
			if(!isPress)
			{
				if(_onLogin != null)
					_onLogin();

				Hide();
			}
		}

		private void OnCancleButtonPress (bool isPress)
		{
			if(!isPress)
			{
				_isCancle = true;
				Hide();
			}
		}
	}
}
