/*
 * Turns two buttons, an add icon and a friend bar, into one invite control. Pressing either one
 * shows the pressed sprite on both, and releasing sends a Facebook app request filtered to
 * non-users of the app. Initialize must run before presses have any effect. It subscribes only
 * once and keeps the manager, and OnDestroy unsubscribes and drops the manager.
 */
using UnityEngine;
using Fenrivel.Facebook;
using System.Collections.Generic;

namespace Fenrivel.HUD.Friend
{
	public class FriendAddButton : MonoBehaviour
	{
		public ButtonCallBack 	m_friendAddButtonCallback;
		public ButtonCallBack 	m_friendBarCallback;

		public UIImageButton	m_friendAddImageButton;
		public UIImageButton	m_friendBarImageButton;

		private FacebookManager _facebookManager;
		private bool			_isInitialize;
		
		public void Initialize (FacebookManager facebookManager)
		{
			if(!_isInitialize)
			{
				_facebookManager	= facebookManager;
				m_friendAddButtonCallback.m_OnPress += OnFriendPress;
				m_friendBarCallback.m_OnPress += OnFriendPress;
				_isInitialize 		= true;
			}
		}

		private void OnFriendPress (bool isPress)
		{
			// Both images are updated together so the pair behaves as a single button.
			UpdateImageButton(m_friendAddImageButton , isPress);
			UpdateImageButton(m_friendBarImageButton , isPress);

			if(!isPress && _isInitialize)
			{
				List<object> filters = new List<object>();
				filters.Add("app_non_users");
				
				_facebookManager.AppRequest("Invite you to play Xcited Mountain Bike" , filters: filters , title: "Invite" );
			}
		}

		private void UpdateImageButton (UIImageButton imageButton , bool isPress)
		{
			if(isPress)
			{
				imageButton.target.spriteName = imageButton.pressedSprite;
			}
			else
			{
				if(imageButton.isEnabled)
				{
					// On release the sprite becomes hover or normal depending on highlight, or the
					// disabled sprite when the button is disabled.
					imageButton.target.spriteName = UICamera.IsHighlighted (imageButton.gameObject) ? imageButton.hoverSprite : imageButton.normalSprite;
				}
				else
				{
					imageButton.target.spriteName = imageButton.disabledSprite;
				}
			}
		}

		private void OnDestroy ()
		{
			if(m_friendBarCallback != null)
				m_friendBarCallback.m_OnPress -= OnFriendPress;
			
			if(m_friendAddButtonCallback != null)
				m_friendAddButtonCallback.m_OnPress -= OnFriendPress;
			
			_facebookManager = null;
		}	
	}
}
