/*
 * Tells the player they lack coins, diamonds or hearts, and can lead them to the store. Setting
 * picks the mode from setting[0]. Coins and diamonds show Yes and No with a translated question.
 * Hearts shows only OK, with the time until the next heart formatted into the text. setting[1] is
 * added to m_onItemStore. Yes invokes it and clears it, while No and OK hide the popup and clear
 * it.
 */
using System;
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NotEnoughCoinsPopUp : Popup 
	{
		public enum EPopupType
		{
			EPT_COINS,
			EPT_DIAMONDS,
			EPT_HEARTS
		}
		
		[SerializeField] private ButtonCallBack m_noButtonCallback;
		[SerializeField] private ButtonCallBack m_yesButtonCallback;
		[SerializeField] private ButtonCallBack m_okButtonCallback;
		
		private EPopupType _popupType;
		
		[SerializeField] private string _coinsTextStringKey;
		[SerializeField] private string _diamondsTextStringKey;
		[SerializeField] private string _heartsTextStringKey;
		[SerializeField] private UILabel _textQuestionLabel;
		
		public Action m_onItemStore = null;
		
		protected override void OnInitialize()
		{
			// No and OK share one handler, so both only dismiss.
			m_noButtonCallback.m_OnClick += OnNoButtonPress;
			m_okButtonCallback.m_OnClick += OnNoButtonPress;
			m_yesButtonCallback.m_OnClick += OnYesButtonPress;
		}
		
		public override void Setting(params object[] setting)
		{
			// setting[0] is unboxed as an int: 0 is coins, 1 diamonds, 2 hearts. Any other number
			// matches no branch and leaves the buttons and label as they were.
			int popupType = (int)setting[0];
			
			EPopupType type = (EPopupType)popupType;
			
			if( type == EPopupType.EPT_COINS)
			{
				m_noButtonCallback.gameObject.SetActive(true);
				m_yesButtonCallback.gameObject.SetActive(true);
				m_okButtonCallback.gameObject.SetActive(false);
				
				_textQuestionLabel.text =GameLocalizationManager.GetTranslateText(_coinsTextStringKey);
			}
			else if ( type == EPopupType.EPT_DIAMONDS )
			{
				m_noButtonCallback.gameObject.SetActive(true);
				m_yesButtonCallback.gameObject.SetActive(true);
				m_okButtonCallback.gameObject.SetActive(false);
				
				_textQuestionLabel.text =GameLocalizationManager.GetTranslateText(_diamondsTextStringKey);				
			} 
			else if ( type == EPopupType.EPT_HEARTS)
			{
				m_noButtonCallback.gameObject.SetActive(false);
				m_yesButtonCallback.gameObject.SetActive(false);
				m_okButtonCallback.gameObject.SetActive(true);
				
				PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
				// Only the Minutes and Seconds parts of the TimeSpan are passed, so a wait of
				// 1:05:30 formats as 5 and 30.
				_textQuestionLabel.text = String.Format(GameLocalizationManager.GetTranslateText(_heartsTextStringKey), profile.m_timeLeftTillNextHeart.Minutes, profile.m_timeLeftTillNextHeart.Seconds);
				
			}
			
			// This adds to the callback rather than replacing it. If setting[1] is not an Action,
			// `as` gives null and nothing is added.
			m_onItemStore += setting[1] as Action;
		}
		
		
		/// <summary>
		/// Yes does not hide the popup; it only runs the callback and then clears it.
		/// </summary>
		private void OnYesButtonPress()
		{
			if( m_onItemStore != null)
			{
				m_onItemStore();
			}
			
			// Clearing stops the same handler from running again or piling up with the next
			// Setting call.
			m_onItemStore = null;
		}
		
		private void OnNoButtonPress()
		{
			Hide();
			m_onItemStore = null;
		}
	}
}
