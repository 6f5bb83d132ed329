/*
 * Popup for a single in-app purchase offer. Setting takes an IAPShopItem as its first argument and
 * fills the title, detail and icon from it. It shows the store's localized price when the product
 * is found and subscribes to purchase results. Hide and OnDestroy remove that subscription.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
	public class SpecialOfferPopUp : Popup 
	{
		[SerializeField]
		private ButtonCallBack _backButton;

		[SerializeField]
		private ButtonCallBack _buyButton;

		[SerializeField]
		private UILabel _priceLabel;

		[SerializeField]
		private UITexture _itemIcon;

		[SerializeField]
		private UILabel _titleLabel;

		[SerializeField]
		private UILabel _detailLabel;


		private Fenrivel.IGP.IAP.IIAPProvider _iapManager;

		private Fenrivel.IGP.IAP.IAPShopItem _specialShopItem;


		protected override void OnInitialize ()
		{
			base.OnInitialize ();

			// Plain assignment replaces any handlers already on these buttons instead of adding to
			// them.
			_backButton.m_OnClick = OnBackButtonClick;
			_buyButton.m_OnClick = OnBuyButtonClick;
		}

		public override void Setting (params object[] setting)
		{
			_iapManager = Factory.ApplicationFactory.GetIAPManager();
			_iapManager.me_onPurchaseResult += OnPurchaseResult;


			// With no arguments, only the subscription happens and the labels keep their previous
			// text.
			if (setting.Length >= 1) 
			{
				_specialShopItem = (Fenrivel.IGP.IAP.IAPShopItem)setting [0];

				_titleLabel.text = GameLocalization.GameLocalizationManager.GetTranslateText(_specialShopItem.m_itemStringKey);
				_detailLabel.text = GameLocalization.GameLocalizationManager.GetTranslateText(_specialShopItem.m_itemDetailStringKey);
				_itemIcon.mainTexture = _specialShopItem.m_icon;

				Fenrivel.IGP.IAP.IProduct prod = _iapManager.GetProduct (_specialShopItem.m_id);
				// If the store has no product for the item ID, the price label keeps its previous
				// text.
				if (null != prod) 
				{
					_priceLabel.text = prod.m_localizePriceStr;
				}
			}
		}

		public override void Hide (bool isScaleToZeroImmediately)
		{
			base.Hide (isScaleToZeroImmediately);

			_iapManager.me_onPurchaseResult -= OnPurchaseResult;
		}

		void OnPurchaseResult (string error, Fenrivel.IGP.IAP.IProduct product)
		{
            if (string.IsNullOrEmpty(error))
            {

            }
		}

		void OnDestroy()
		{
			if (null != _iapManager) 
			{
				_iapManager.me_onPurchaseResult -= OnPurchaseResult;
				_iapManager = null;
			}
		}

		void OnPurchaseFailed(string error)
		{
            print("OnPurchaseFailed:" + error);
        }

		void OnBackButtonClick()
		{
			Hide ();
		}

		void OnBuyButtonClick()
		{
			Fenrivel.IGP.IAP.IIAPProvider iapMgr = Factory.ApplicationFactory.GetIAPManager ();
			// Buys the item given to Setting, so Setting must have run with an argument first.
			if (null != iapMgr) 
			{
				iapMgr.StartPurchaseProcess (_specialShopItem.m_id);
			}
		}

	}
}
