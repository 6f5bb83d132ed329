/*
 * Shows one shop entry (a count or translated text, an icon, a price button and an optional bonus
 * badge) and hands a buy click to a callback supplied by the caller. One of the two Initialize
 * overloads fills the view. The overload that takes a product shows the product's localized
 * real-money price. The other shows a diamond price and stores no product. Start hooks OnClickBuy
 * to the button's click event. OnClickBuy then passes the shop item and product saved by the
 * latest Initialize to that call's callback.
 */
using Fenrivel.IGP.IAP;
using Fenrivel.GameLocalization;
using System.Globalization;
using UnityEngine;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;

namespace Fenrivel.HUD.NewMainMenuHUD.ItemShop
{
	public class ItemBuyHUD : MonoBehaviour 
	{
		[SerializeField] private GameObject _extraBonusParent;
		[SerializeField] private UILabel _bonusLabel;
		[SerializeField] private OutfitBuyButtonHUD _buyButton;
		
		[SerializeField] private UILabel _itemNumLabel;
		
		[SerializeField] private UITexture _icon;
		
		private ButtonCallBack _buyButtonCallback;
		
		private System.Action<IAPShopItem, IProduct> _callbackOnBuyItem;
		
		private IAPShopItem _iapShopItem;
		
		private IProduct _purchasableItem;
		
		// Use this for initialization
		void Start () 
		{
			// The `as` cast yields null when the button object has no ButtonCallBack, and then
			// clicks are never wired.
			_buyButtonCallback = _buyButton.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
			
			if( _buyButtonCallback != null)
			{
				_buyButtonCallback.m_OnClick += OnClickBuy;
			}	
		}
		
		/// <summary>
		/// Before any Initialize call the callback is null, so a click does nothing.
		/// </summary>
		private void OnClickBuy()
		{
			if( _callbackOnBuyItem != null)
			{
				_callbackOnBuyItem(_iapShopItem, _purchasableItem);
			}
		}
		
		
		public void Initialize(IAPShopItem shopItem, IProduct purchasableItem, System.Action<IAPShopItem, IProduct> onBuyItemCallback )
		{		
			int itemCount = shopItem.m_itemCountWithBonus;
			
			// Ad-disable entries show the translated text of the item's string key instead of a
			// number.
			if( shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_AD_DISABLE)
			{
				_itemNumLabel.text = GameLocalizationManager.GetTranslateText(shopItem.m_itemStringKey);
			}
			else
			{
				// The fixed en-US culture groups thousands with commas whatever the device locale,
				// so 12500 shows as "12,500".
				_itemNumLabel.text = itemCount.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));	
			}
			
			_purchasableItem = purchasableItem;
			
			_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.BUY_WITH_REAL_MONEY;
			_buyButton.SetPrice(purchasableItem.m_localizePriceStr);
			
			_icon.mainTexture = shopItem.m_icon;
			_icon.MakePixelPerfect();
			
			// The badge appears if either bonus field is positive. Which text is built depends
			// only on m_bonusType, not on which field is positive.
			if( shopItem.m_bonusRatio > 0 || shopItem.m_bonusItemCount > 0)
			{
				_extraBonusParent.gameObject.SetActive(true);
				
				if( shopItem.m_bonusType == EBonusType.EBT_RATIO)
				{
					// The ratio is a fraction, so 0.25 * 100 = 25, rounded to the nearest int for
					// the percent placeholder.
					int bonusPercent = Mathf.RoundToInt(shopItem.m_bonusRatio * 100);
					
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraPercentBonus"), bonusPercent);
				}
				else
				{
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraCountBonus"), shopItem.m_bonusItemCount);
				}
			}
			else
			{
				_extraBonusParent.gameObject.SetActive(false);
			}
			
			_iapShopItem = shopItem;
			_callbackOnBuyItem = onBuyItemCallback;
		}
		
		public void Initialize(IAPShopItem shopItem, System.Action<IAPShopItem, IProduct> onBuyItemCallback )
		{				
			// Clearing this keeps a row that was earlier set up for real money from passing an old
			// product to the callback.
			_purchasableItem = null;
			
			int itemCount = shopItem.m_itemCountWithBonus;

			_itemNumLabel.text = itemCount.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));	
			
			// With a diamond price of 0 or less, the button's type and price label keep whatever
			// an earlier setup left.
			if( shopItem.m_diamondPrice > 0)
			{
				_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.BUY_BY_DIAMOND;
				_buyButton.SetPrice(shopItem.m_diamondPrice.ToString());
			}
			
			_icon.mainTexture = shopItem.m_icon;
			_icon.MakePixelPerfect();
			
			if( shopItem.m_bonusRatio > 0 || shopItem.m_bonusItemCount > 0)
			{
				_extraBonusParent.gameObject.SetActive(true);
				
				if( shopItem.m_bonusType == EBonusType.EBT_RATIO)
				{
					int bonusPercent = Mathf.RoundToInt(shopItem.m_bonusRatio * 100);
					
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraPercentBonus"), bonusPercent);
				}
				else
				{
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraCountBonus"), shopItem.m_bonusItemCount);
				}
			}
			else
			{
				_extraBonusParent.gameObject.SetActive(false);
			}	
			
			_iapShopItem = shopItem;
			_callbackOnBuyItem = onBuyItemCallback;
		}
	}
}
