/*
 * Shows a booster item on a button for a given HUD type. USE and REWARD mark the button as
 * selected, at full opacity and with a count of 1. Any other type halves the use sprite's opacity,
 * shows a count of 0 and uses the normal button sprite. The price label shows the translated
 * "Reward" text for REWARD, and otherwise the nuts price for the item's price tier.
 */
using Fenrivel.Brooster;
using Fenrivel.GameLocalization;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class BroosterButton : MonoBehaviour
	{
		[SerializeField]
		private UILabel _countLabel;

		[SerializeField]
		private UILabel _priceLabel;

		[SerializeField]
		private UISprite _useSprite;

		[SerializeField]
		private UISprite _itemSprite;

		[SerializeField]
		private UISprite _buttonSprite;

		/// <summary>
		/// Sprite names assigned to _buttonSprite for the unselected and selected states.
		/// </summary>
		private string BUTTON_BOOST_NORMAL_NAME = "button_boost_normal";
		private string BUTTON_BOOST_SELECTED_NAME = "button_boost_select";

		void Start()
		{
		}

		public void SetBroosterInfo (BroosterInfo info, EBroostInfoHUDType hudType)
		{
			if (hudType == EBroostInfoHUDType.USE || hudType == EBroostInfoHUDType.REWARD)
			{
				_useSprite.alpha = 1.0f;
				_countLabel.text = "1";
				_buttonSprite.spriteName = BUTTON_BOOST_SELECTED_NAME;
			}
			else
			{
				_useSprite.alpha = 0.5f;
				_countLabel.text = "0";
				_buttonSprite.spriteName = BUTTON_BOOST_NORMAL_NAME;
            }
            
			if (hudType == EBroostInfoHUDType.REWARD)
			{
				_priceLabel.text = GameLocalizationManager.GetTranslateText("Reward");
			}
			else
			{
				// The "#" format prints nothing for a price of zero.
				_priceLabel.text = VirtualEconomicManager.GetNutsPrice (info.m_priceTier).ToString("#");
			}
			_itemSprite.spriteName = info.m_iconSpriteName;
		}
	}
}
