/*
 * Button that opens SpecialOfferPopUp with the starter pack item. Start subscribes to purchases
 * made with virtual currency, fills the days-left label and hides the object. Each such purchase
 * hides it once the profile no longer allows the starter pack. The subscription is removed in
 * OnDestroy.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
	public class SpecialPromotionButton : MonoBehaviour 
	{
		[SerializeField]
		private PopupManager _popupManager;

		[SerializeField]
		private Fenrivel.IGP.IAP.IAPShopItem _starterPack = null;

		[SerializeField]
		private UILabel _label;

		void Start()
		{
			global::Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vm = global::Fenrivel.Factory.ApplicationFactory.GetVirtualEconomicManager();
			if (vm != null)
			{
				vm.me_onBuyVirtualGoodByVirtualCurrency += OnBuyVirtualGood;
			}

			ButtonCallBack bc = GetComponent<ButtonCallBack>();
			bc.m_OnClick += OnClick;

            string daysLeft = GameLocalization.GameLocalizationManager.GetTranslateText("DaysLeft");

            BikePlayer.Profile.PlayerProfile playerProfile = Factory.ApplicationFactory.GetLocalPlayerProfile();
            // The remaining day count from the profile is formatted into the translated DaysLeft
            // string.
            _label.text = string.Format(daysLeft, playerProfile.GetDayLeftStaterPack());

            // Start ends by hiding the object; nothing in this class activates it again.
            gameObject.SetActive(false);
        }

		public void OnBuyVirtualGood( string id)
		{
			BikePlayer.Profile.PlayerProfile playerProfile = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();
			if (false == playerProfile.CanShowStarterPack())
			{
				gameObject.SetActive(false);
			}
		}

		void OnClick()
		{
			_popupManager.ShowPopup(typeof(SpecialOfferPopUp), _starterPack);
		}

		void OnDestroy()
		{
			global::Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vm = global::Fenrivel.Factory.ApplicationFactory.GetVirtualEconomicManager();
			if (vm != null)
			{
				vm.me_onBuyVirtualGoodByVirtualCurrency -= OnBuyVirtualGood;
			}
		}
	}
}
