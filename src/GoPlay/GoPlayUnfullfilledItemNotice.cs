/*
 * Credits the local player with coins for exchange entries that are not yet fulfilled and tells
 * the player about them. Update must be called by the owner each frame; while idle it asks the
 * online manager for the list every five seconds, then waits once a request is accepted. The
 * manager's reply callback credits coins, asks for each transaction to be fulfilled, marks the
 * entry used and queues one popup per unit, and Update shows the queued popups one at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Online;
using Fenrivel.IGP;
using Fenrivel.IGP.IAP;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.HUD;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.GameLocalization;

namespace Fenrivel.GoPlay {
	using Factory = Fenrivel.Factory.ApplicationFactory;
	public class GoPlayUnfullfilledItemNotice {
		private enum EState {
			ES_INITIAL,
			ES_WAITING,
			ES_SHOW_POPUP,
			ES_DONE
		}
		
		private struct ItemInfo {
			public string m_itemName;
			public int m_count;
			
			public ItemInfo(string itemName, int count) {
				m_count = count;
				m_itemName = itemName;
			}
		}
		
		public System.Action<string> m_OnRedeemCodeResponse;
		
		private PopupManager _popupManager;
		private HUD.Loading.LoadingSceneHUD _loadingSceneHUD;
		private SeaGameOnlineManager _gameOnlineManager;
		private float _delayPopUp;
		private EState _state = EState.ES_INITIAL;
		/// <summary>
		/// Counts down in ES_INITIAL and is reset to five seconds after every request attempt.
		/// </summary>
		private float _delayRequestUnfullfilledItems = REQUEST_FULLFILLED_DELAY;
		private List<ItemInfo> _pendingRedeemItems = new List<ItemInfo>();
		
		#region const
		private const float REQUEST_FULLFILLED_DELAY = 5.0f;
		#endregion
		
		public GoPlayUnfullfilledItemNotice(PopupManager popupManager, HUD.Loading.LoadingSceneHUD loadingSceneHUD) {
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;
			_gameOnlineManager = Factory.GetGameOnlineManager() as SeaGameOnlineManager;
			_gameOnlineManager.me_onGotUnfullfilledItems += OnGotUnfullfilledItems;
			_state = EState.ES_INITIAL;
		}
		
		private void OnGotUnfullfilledItems() {
			if (_gameOnlineManager.m_unfullfilledItemList.Count > 0) {
				PlayerProfile playerProfile = Factory.GetLocalPlayerProfile();
				ShopItemAssetCollection shopItemAssetCollection = Factory.GetShopItemAssetCollection();
				for (int i = 0; i < _gameOnlineManager.m_unfullfilledItemList.Count; ++i) {
					var unfullfilledItemInfo = _gameOnlineManager.m_unfullfilledItemList[i];
					IAPShopItem item = shopItemAssetCollection.GetIAPShopItemByID(unfullfilledItemInfo.m_packageName);
					// Entries with no matching shop item, or already used, are skipped and left as
					// they were.
					if (item != null && !unfullfilledItemInfo.m_used) {
						// Each unit credits the pack's bonus count and queues its own popup:
						// quantity 3 of a 100-count pack gives three credits of 100 and three
						// popups.
						for (int j = 0; j < unfullfilledItemInfo.m_quantity; ++j) {
							playerProfile.AddCoins(0, (uint)item.m_itemCountWithBonus);
							_pendingRedeemItems.Add(new ItemInfo("Diamond", item.m_itemCountWithBonus));
						}
						
						_gameOnlineManager.RequestToFullFillExchangeItem(unfullfilledItemInfo.m_transactionID);
						// Storing the flagged entry back stops a later reply from crediting it
						// again, since the merged list keeps old entries.
						unfullfilledItemInfo.m_used = true;
						_gameOnlineManager.m_unfullfilledItemList[i] = unfullfilledItemInfo;
					}
				}
			}
			
			// Pending popups start after half a second; with none, polling resumes.
			if (_pendingRedeemItems.Count > 0) {
				_delayPopUp = 0.5f;
				_state = EState.ES_SHOW_POPUP;
			}
			else {
				_state = EState.ES_INITIAL;
			}
		}

		public void Update() {
			switch (_state) {
			case EState.ES_INITIAL:
				if (_delayRequestUnfullfilledItems > 0.0f) {
					_delayRequestUnfullfilledItems -= Time.deltaTime;
					if (_delayRequestUnfullfilledItems <= 0.0f) {
						// If the request is refused the state stays ES_INITIAL and the next
						// attempt comes five seconds later.
						if (_gameOnlineManager != null && _gameOnlineManager.RequestUnfullfilledItems()) {
							_state = EState.ES_WAITING;
						}
						_delayRequestUnfullfilledItems = REQUEST_FULLFILLED_DELAY;
					}
				}
				break;
			case EState.ES_SHOW_POPUP:
				if (_pendingRedeemItems.Count > 0) {
					// The delay only counts down while no scene is loading and no other popup is
					// open.
					if (_loadingSceneHUD == null || !_loadingSceneHUD.m_isLoading) {
						if (!_popupManager.IsShowAnyPopup()) {
							_delayPopUp -= Time.deltaTime;
							if (_delayPopUp <= 0.0f) {
								var redeemItemInfo = _pendingRedeemItems[0];	
								// Only diamond entries show a popup, but every entry is removed,
								// so the queue always drains.
								if (redeemItemInfo.m_itemName == "Diamond") {
									string diamondString = GameLocalizationManager.GetTranslateText("DiamondPack");
									// The count is formatted into the localized text's
									// placeholder.
									diamondString = string.Format(diamondString, redeemItemInfo.m_count);
									_popupManager.ShowPopup(typeof(RedeemItemPopUp), diamondString, "diamond_pack2");
								}
								
								_pendingRedeemItems.RemoveAt(0);
								_delayPopUp = 0.5f;
							}
						}
					}
				}
				else {
					_state = EState.ES_INITIAL;
				}
			
				break;
			case EState.ES_WAITING:
				break;
			case EState.ES_DONE:
				break;
			}
		}
	}
}
