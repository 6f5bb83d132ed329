/*
 * Shows the logged-in user's picture and name with an OK button. Setting takes the texture, the
 * name and the hide callback at indices 0 to 2. OK hides the popup, and the callback runs when the
 * scale tween ends with the popup hidden, whatever closed it.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.Online
{
	public class GameLoginSuccessPopup : Popup
	{
		public UITexture m_profilePicture;
		public UILabel	 m_profileName;
		public ButtonCallBack m_okButtonCallBack;

		private System.Action _onHide;
		
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			m_okButtonCallBack.m_OnPress = OnOKButtonPress;
		}

		public override void Setting (params object[] setting)
		{
			base.Setting (setting);

			m_profilePicture.mainTexture = setting[0] as Texture2D;
			m_profileName.text 			 = setting[1] as string;
			_onHide 					 = setting[2] as System.Action;
		}
		
		protected override void  OnTweenScalePopupFinish (UITweener tweener)
		{
			base.OnTweenScalePopupFinish (tweener);
			
			if(!m_show && _onHide != null)
				_onHide ();
		}
		
		private void OnOKButtonPress (bool isPress)
		{
			if(!isPress)
			{
				Hide();
			}
		}
	}
}
