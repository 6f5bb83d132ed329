/*
 * Popup that lists coin, heart or diamond shop items in a reused pool of ItemBuyHUD rows and
 * handles buying them. Setting takes the shop type, the PopupManager, a callback that opens the
 * diamond shop and an optional reward-popup callback, then fills the rows. Coin and heart items
 * are paid from the profile's wrench balance at once. Diamond and remove-ad items start a store
 * purchase through the IAP provider, whose result returns to OnPurchaseResult and either grants
 * the reward or reopens the shop. A player logged in to Facebook must first pass login validation,
 * with the chosen item held in _cachBuy; a validation error pauses time and leads to quitting.
 */
using System;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Facebook;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP;
using Fenrivel.GameLocalization;
using UnityEngine;
using Fenrivel.HUD.Facebook;
using GameAnalyticsSDK.Events;

namespace Fenrivel.HUD.NewMainMenuHUD.ItemShop
{
	public class ItemShopPopup : Popup
	{
		/// <summary>
		/// Passed as the first Setting argument; it selects the collection that ShowItem lists.
		/// </summary>
		public enum EItemShopType
		{
			EIST_COINS = 0,
			EIST_DIAMONDS,
			EIST_HEARTS
		};

		/// <summary>
		/// Holds the item chosen while login validation is pending, so OnValidateLogin can resume
		/// the purchase.
		/// </summary>
		private struct CachBuy
		{
			public IAPShopItem 			m_iapShopItem;
			public IProduct				m_purhcasableItem;


			public CachBuy(IAPShopItem iapShopItem, IProduct purchaseableItem)
			{
				m_iapShopItem = iapShopItem;
				m_purhcasableItem = purchaseableItem;
			}


			/// <summary>
			/// True if either field is set, so a default or reset struct reports false.
			/// </summary>
			public bool 				m_hasCachData
			{
				get {
					return (m_iapShopItem != null || m_purhcasableItem != null);
				}
			}


			public void 				Reset()
			{
				m_iapShopItem = null;
				m_purhcasableItem = null;
			}
		}


		/// <summary>
		/// Kept so that a reopened shop (after a failed purchase or a wrench buy) shows the same
		/// list.
		/// </summary>
		private EItemShopType 												_shopType;
		[SerializeField]
		private ItemBuyHUD 													_itemBuyHUDPrefab;
		[SerializeField]
		private UIGrid 														_uiGrid;
		[SerializeField]
		private UIDraggablePanel											_dragablePanel;
		[SerializeField]
		private ButtonCallBack												_closeButtonCallBack;
		[SerializeField]
		private UILabel														_shopLabel;

		/// <summary>
		/// Built once, sized to the largest of the three collections, so one pool serves every shop
		/// type; rows past the current list are hidden.
		/// </summary>
		private ItemBuyHUD[] 												_itemBuyHUDPool;

		private IIAPProvider 												_iapManager;
		/// <summary>
		/// Changed only when Setting receives a third argument; otherwise the previous value stays.
		/// </summary>
		private Action		 												_onOpenDiamondsShopAction;
		/// <summary>
		/// Receives the reward icon, its text and 2 as the float argument. When it is null, a heart
		/// or coin buy reopens the shop instead.
		/// </summary>
		private Action<Texture2D, string, float>     						_onOpenGetOutfittPopup;
		private Action		 												_onOpenConnectingServerPopup;
		private PopupManager												_popupManager;
		private FacebookManager												_facebookManager;
		private CachBuy														_cachBuy;


		protected override void OnInitialize()
		{
			base.OnInitialize();

			// ShowItem calls this too, but the null check inside means the pool is created only
			// once.
			CreateOutfitBuyHUDPool();

			_facebookManager = ApplicationFactory.GetFacebookManager();
			_facebookManager.me_onValidateLogin += OnValidateLogin;

			_closeButtonCallBack.m_OnPress = OnClosePopupClick;
			_iapManager = ApplicationFactory.GetIAPManager();
			// Both subscriptions are removed in OnDestroy.
			_iapManager.me_onPurchaseResult += OnPurchaseResult;
		}


		private void OnPurchaseResult(string error, IProduct product)
		{
			// A null or empty error string counts as success.
			if (string.IsNullOrEmpty(error))
			{
				OnPurchaseInAppPurchaseComplete(product);
			}
			else
			{
				OnPurchaseInAppPurchaseStop(product);
			}
		}


		/// <summary>
		/// Like the complete path, nothing happens before Setting received a PopupManager (a
		/// purchase started by the remove-ads offer while the shop was never opened).
		/// </summary>
		private void OnPurchaseInAppPurchaseStop(IProduct purchaseableItem)
		{
			if (_popupManager != null)
			{
				// Reopens the shop with the same arguments, so the player returns to the same
				// list.
				_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
			}
		}


		private void OnPurchaseInAppPurchaseComplete(IProduct purchaseableItem)
		{
			if (_popupManager != null)
			{
				_popupManager.HideLastPopup();

				ShopItemAssetCollection collection = ApplicationFactory.GetShopItemAssetCollection ();
				// Only the diamond collection is searched, and the matched item decides the
				// reward; a product with no matching item grants nothing.
				for (int i = 0; i < collection.m_shopDiamondItems.Length; i++)
				{
					IAPShopItem item = collection.m_shopDiamondItems [i];
					if (item.m_id == purchaseableItem.m_mainID)
					{
						PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
						// The remove-ad product sets the profile flag instead of adding currency.
						if (purchaseableItem.m_mainID == ApplicationFactory.REMOVE_AD_ID)
						{
							profile.m_adDisabled = true;
						}
						else
						{
							// The count goes into the second AddCoins argument; the coin purchase
							// in BuyItem puts it in the first.
							profile.AddCoins(0, (uint)item.m_itemCountWithBonus);
						}
						// Saved before the reward popup appears, so the grant persists even if the
						// popup is closed.
						profile.SaveProfile();

						if (_onOpenGetOutfittPopup != null) 
						{
							_onOpenGetOutfittPopup(item.m_icon, LocalizeItemDesc(item), 2f);
						}
						break;
					}
				}
			}
		}


		private string LocalizeItemDesc(IAPShopItem shopItem)
		{
			// A missing key gives an empty format string and so empty text. With translated text
			// "{0} Coins" and a count of 500, the result is "500 Coins".
			string itemDesc = string.IsNullOrEmpty(shopItem.m_itemStringKey) ? string.Empty : GameLocalizationManager.GetTranslateText(shopItem.m_itemStringKey);
			return string.Format (itemDesc, shopItem.m_itemCountWithBonus);
		}


		private void OnBuyItemCallback(IAPShopItem shopItem, IProduct purchasableItem)
		{
			// Logged-in players validate first: the wait message stays up and _cachBuy keeps the
			// choice until OnValidateLogin resumes the buy.
			if (_facebookManager.m_isLogin)
			{
				_popupManager.ShowPopup(typeof(MessagePopUp), "PleaseWait", false);
				_cachBuy = new CachBuy(shopItem, purchasableItem);
				Debug.Log("Have Cach Data : " + _cachBuy.m_hasCachData);
				Debug.Log("Call ValidateLogin");
				_facebookManager.ValidateLogin();
			}
			else
			{
				BuyItem(shopItem, purchasableItem);
			}
		}


		private void BuyItem(IAPShopItem shopItem, IProduct purchasableItem)
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();		
			// Every item type passes through this balance check; when it fails, nothing is bought
			// and the diamond-shop callback runs.
			if (profile.m_wrenchCoin >= shopItem.m_diamondPrice)
			{
				// Hearts: deduct the price, add the hearts, save.
				if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_HEART)
				{
					profile.ConsumeWrenches ((uint)shopItem.m_diamondPrice);
					profile.AddHearts (shopItem.m_itemCountWithBonus);
					profile.SaveProfile ();

					if (_onOpenGetOutfittPopup != null) 
					{
						// Closes the wait message from the validation path before the reward popup
						// is shown.
						if (_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.HideLastPopup();
						}
						_onOpenGetOutfittPopup(shopItem.m_icon, LocalizeItemDesc(shopItem), 2f);
					}
					else 
					{
						// With no reward callback, the shop is reopened if it is not already
						// showing.
						if (!_popupManager.IsShow(typeof(ItemShopPopup)))
						{
							_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
						}
					}
				}
				else if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_COIN)
				{
					// Analytics event recording the diamond price spent on coins.
					GA_Business.NewEvent("Diamond", shopItem.m_diamondPrice, "Currency", "Coin", "CurrencyCart");

					profile.ConsumeWrenches ((uint)shopItem.m_diamondPrice);
					profile.AddCoins ((uint)shopItem.m_itemCountWithBonus, 0);
					profile.SaveProfile ();

					if (_onOpenGetOutfittPopup != null) 
					{
						if (_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.HideLastPopup();
						}
						_onOpenGetOutfittPopup(shopItem.m_icon, LocalizeItemDesc(shopItem), 2f);
					}
					else 
					{
						if (!_popupManager.IsShow(typeof(ItemShopPopup)))
						{
							_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
						}
					}
				}
				else if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_DIAMOND)
				{
					// Store items need the product from GetProduct; if it is null no purchase
					// starts, though the shop still hides below.
					if (purchasableItem != null) 
					{
						if (!_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.ShowPopup(typeof(MessagePopUp), "PleaseWait", false);
						}
						// The result arrives later through OnPurchaseResult.
						_iapManager.StartPurchaseProcess(purchasableItem.m_mainID);
					}
				}
				else if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_AD_DISABLE)
				{
					if (purchasableItem != null) 
					{
						if (!_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.ShowPopup(typeof(MessagePopUp), "PleaseWait", false);
						}
						_iapManager.StartPurchaseProcess(purchasableItem.m_mainID);
					}
				}

				// Hides the shop after any affordable choice, including store purchases still in
				// progress; their result handlers reopen the shop or show the reward.
				Hide();
			}
			else
			{
				_onOpenDiamondsShopAction();
			}
		}


		private void ShowItem()
		{
			CreateOutfitBuyHUDPool();

			int activeItemHUDCount = 0;
			ShopItemAssetCollection collection = ApplicationFactory.GetShopItemAssetCollection();
			// Heart and coin rows are initialized without a product; diamond rows look up a
			// product for each item.
			if (_shopType == EItemShopType.EIST_HEARTS)
			{
				for (int i = 0; i < collection.m_shopHeartItems.Length; i++)
				{
					IAPShopItem item = collection.m_shopHeartItems[i];
					_itemBuyHUDPool [i].gameObject.SetActive (true);
					_itemBuyHUDPool [i].Initialize (item, OnBuyItemCallback);
				}

				activeItemHUDCount = collection.m_shopHeartItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("ProteinBarShop");
				GA_Design.NewEvent("Open:ProteinBarShop");
			}
			else if (_shopType == EItemShopType.EIST_COINS)
			{
				for (int i = 0; i < collection.m_shopCoinItems.Length; i++)
				{
					IAPShopItem item = collection.m_shopCoinItems[i];
					_itemBuyHUDPool [i].gameObject.SetActive (true);
					_itemBuyHUDPool [i].Initialize (item, OnBuyItemCallback);
				}

				activeItemHUDCount = collection.m_shopCoinItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("CoinShop");
				GA_Design.NewEvent("Open:CoinShop");
			}
			else if (_shopType == EItemShopType.EIST_DIAMONDS)
			{
				for (int i = 0; i < collection.m_shopDiamondItems.Length; i++)
				{
					IAPShopItem item = collection.m_shopDiamondItems[i];
					if (item.m_shopItemType == IAPShopItem.EShopItemType.ESIT_AD_DISABLE)
					{
						// The remove-ad row is hidden when ads are already disabled, but it still
						// counts toward activeItemHUDCount.
						_itemBuyHUDPool [i].gameObject.SetActive (!ApplicationFactory.ShouldDisableAd ());
					}
					else 
					{
						_itemBuyHUDPool [i].gameObject.SetActive (true);
					}

					IProduct purchasableItem = _iapManager.GetProduct (item.m_id);
					_itemBuyHUDPool [i].Initialize (item, purchasableItem, OnBuyItemCallback);
				}

				activeItemHUDCount = collection.m_shopDiamondItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("DiamondShop");
				GA_Design.NewEvent("Open:DiamondShop");
			}

			// Hides the unused rows; with a pool of 6 and 4 coin items, rows 4 and 5 are hidden.
			for (int i = activeItemHUDCount; i < _itemBuyHUDPool.Length; i++) 
			{
				_itemBuyHUDPool [i].gameObject.SetActive (false);
			}
		}


		private void HideItem()
		{
			if (_itemBuyHUDPool != null)
			{
				for (int i = 0; i < _itemBuyHUDPool.Length; i++)
				{
					_itemBuyHUDPool [i].gameObject.SetActive (false);
				}
			}
		}


		private void OnValidateLogin(EValidateLogin validate)
		{
			Debug.Log("Validating Login");
			// Ignores validation results when no buy from this popup is pending.
			if (!_cachBuy.m_hasCachData)
				return;

			// NOT_LOGIN is accepted the same way as CORRECT.
			if (validate == EValidateLogin.CORRECT || validate == EValidateLogin.NOT_LOGIN) 
			{
				Debug.Log("Validate Login Buying Item Success.");
				BuyItem(_cachBuy.m_iapShopItem, _cachBuy.m_purhcasableItem);
				// Cleared so a later validation does not repeat the buy.
				_cachBuy.Reset();
			} 
			else if (validate == EValidateLogin.ERROR) 
			{
				// Pauses game time; the warning's only exit path is Quit. Uses the base class
				// pm_popUpManager, not _popupManager.
				Time.timeScale = 0;
				if (pm_popUpManager != null && pm_popUpManager.HavePopupType(typeof(GameLoginWarningPopup)))
				{

					Action onHideWarning = OnHideWarning;
					pm_popUpManager.ShowPopup (typeof(GameLoginWarningPopup), "Someone have login this account.", onHideWarning);
				}
				else 
				{
					// With no warning popup available, the game quits at once.
					Quit();
				}			
			} 
		}


		private void Quit()
		{
			Application.Quit ();
		}


		private void OnHideWarning()
		{
			Quit();
		}


		public override void Hide(bool isScaleToZeroImmediately) 
		{
			base.Hide(isScaleToZeroImmediately);
		}


		public override void Setting (params object[] setting)
		{
			base.Setting (setting);

			_shopType = (EItemShopType)setting[0];
			// Reset so a manager from an earlier opening is not kept when the argument is missing.
			_popupManager = null;

			if (setting.Length > 1)
				_popupManager = (PopupManager) setting [1];

			if (setting.Length > 2)
				_onOpenDiamondsShopAction = (Action)setting [2];

			_onOpenGetOutfittPopup = null;
			if (setting.Length > 3) 
			{
				_onOpenGetOutfittPopup = (Action<Texture2D, string, float>)setting [3];
			}

			// Drops any pending validated buy each time the shop opens.
			_cachBuy = new CachBuy(null, null);
			ShowItem();
		}


		private void CreateOutfitBuyHUDPool()
		{
			if (_itemBuyHUDPool == null)
			{				
				ShopItemAssetCollection collection = ApplicationFactory.GetShopItemAssetCollection();
				// Pool size is the largest list; with 4 coin, 3 heart and 6 diamond items, 6 rows
				// are made.
				int itemCount = Mathf.Max(collection.m_shopCoinItems.Length, collection.m_shopHeartItems.Length);
				itemCount = Mathf.Max(itemCount, collection.m_shopDiamondItems.Length);
				_itemBuyHUDPool = new ItemBuyHUD[itemCount];

				Transform itemParent = _uiGrid.transform;

				for (int i = 0; i < itemCount; i++)
				{
					_itemBuyHUDPool [i] = UnityEngine.Object.Instantiate <ItemBuyHUD>(_itemBuyHUDPrefab);

					Transform t = _itemBuyHUDPool [i].transform;
					// Parents each row to the grid with an identity local transform.
					t.parent = itemParent;
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
				}
			}
		}


		protected override void OnTweenScalePopupFinish (UITweener tweener)
		{
			// Resets the scroll position once the scale tween finishes.
			_dragablePanel.ResetPosition ();
			base.OnTweenScalePopupFinish (tweener);
		}


		private void OnDestroy()
		{
			_iapManager.me_onPurchaseResult -= OnPurchaseResult;

			_facebookManager.me_onValidateLogin -= OnValidateLogin;
		}


		private void OnClosePopupClick(bool isPress)
		{
			// Acts on release, not on press.
			if (isPress == false)
			{
				Hide();
			}
		}
	}
}
