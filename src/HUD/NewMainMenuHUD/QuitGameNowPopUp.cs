/*
 * Confirmation popup for quitting: yes calls Application.Quit and no hides the popup, with both
 * handlers attached in OnInitialize.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class QuitGameNowPopUp : Popup 
    {
		[SerializeField]
        private ButtonCallBack m_noButtonCallback;

		[SerializeField]
        private ButtonCallBack m_yesButtonCallback;

		protected override void OnInitialize()
		{
			m_noButtonCallback.m_OnClick += OnNoButtonPress;
            m_yesButtonCallback.m_OnClick += OnYesButtonPress;
        }

        private void OnYesButtonPress()
        {
            Application.Quit();
        }

        private void OnNoButtonPress()
        {
            Hide();
        }

    }
}
