/*
 * Popup where the player enters a redeem code. Submit trims the text, sends it through the main
 * menu's redeem-code notice, shows a waiting message and hides itself. The response handler closes
 * the message. It hides on "Success" and shows a localized warning on "Used" or "Invalid"; any
 * other response shows nothing. _registerForCallbackCount counts outstanding requests: the handler
 * subscribes on the first and unsubscribes when the last response arrives.
 */
using UnityEngine;
using System;

using Fenrivel.IGP;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.HUD.Facebook;

namespace Fenrivel.HUD.RedeemCode
{
	public class RedeemCodeSubmitPopup : Popup 
	{
		public NewMainMenuHUD.NewMainMenuHUD m_newMainMenuHUD;

		public UIInput m_uiInput;

		public ButtonCallBack m_submitButtonCallback;
		public ButtonCallBack m_cancelButtonCallback;

		private int _registerForCallbackCount = 0;

		protected override void Start()
		{
			base.Start();
			m_submitButtonCallback.m_OnClick += OnSubmitButtonClick;
			m_cancelButtonCallback.m_OnClick += OnCancelButtonClick;
		}

		public override void Setting(params object[] setting)
		{
			// Clears the input each time the manager shows this popup.
			m_uiInput.text = string.Empty;
		}

				private void OnRedeemCodeResponse(string response)
				{
					// The waiting message is closed only if it is still showing.
					if (pm_popUpManager.IsShow(typeof(GameLoginMessagePopup)))
					{
						pm_popUpManager.HideLastPopup();
					}
					
					if (response == "Success")
						{
						Hide();
						}
					else if (response == "Used")
						{
						pm_popUpManager.ShowPopup(typeof(GameLoginWarningPopup), GameLocalizationManager.GetTranslateText("CodeHasBeenUsed"), null);
						}
					else if (response == "Invalid")
						{
						pm_popUpManager.ShowPopup(typeof(GameLoginWarningPopup), GameLocalizationManager.GetTranslateText("InvalidCode"), null);
						}
		
					// The count is only decremented while positive, so an extra response cannot
					// drive it below zero.
					if (_registerForCallbackCount > 0)
					{
						--_registerForCallbackCount;
						if (_registerForCallbackCount == 0)
						{
							m_newMainMenuHUD.m_redeemCodeNotice.m_OnRedeemCodeResponse -= OnRedeemCodeResponse;
						}
					}
				}

		private void OnCancelButtonClick()
		{
			Hide();
		}

		private void OnSubmitButtonClick()
		{
			if (_registerForCallbackCount == 0)
			{
				m_newMainMenuHUD.m_redeemCodeNotice.m_OnRedeemCodeResponse += OnRedeemCodeResponse;
			}

			++_registerForCallbackCount;
			m_newMainMenuHUD.m_redeemCodeNotice.RequestRedeemCode(m_uiInput.text.Trim(), false);

			m_newMainMenuHUD.GetPopupManager().ShowPopup(typeof(GameLoginMessagePopup));
			Hide();
			pm_popUpManager.ShowPopup(typeof(GameLoginMessagePopup));
		}
	}
}
