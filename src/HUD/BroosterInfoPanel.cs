/*
 * Panel for a booster item; SetBroosterInfo fills only the price label, using the nuts price
 * looked up for the item's price tier.
 */
using Fenrivel.Brooster;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD
{
	public class BroosterInfoPanel : MonoBehaviour
	{
		[SerializeField]
		private UILabel _itemName;
		[SerializeField]
		private UILabel _priceLabel;
		[SerializeField]
		private UILabel _descLabel;
		[SerializeField]
		private UILabel _statusLabel;
		[SerializeField]
		private UISprite _itemSprite;
		[SerializeField]
		private ButtonCallBack _buttonCallBack;

		void Start()
		{
		}

		public void SetBroosterInfo (BroosterInfo info)
		{
			uint price = VirtualEconomicManager.GetNutsPrice (info.m_priceTier);
			// The "#" custom format prints zero as an empty string, so a price of 0 leaves the
			// label blank.
			_priceLabel.text = price.ToString("#");
		}
	}
}
