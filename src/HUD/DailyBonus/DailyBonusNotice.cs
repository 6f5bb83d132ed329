using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Loading;
using Fenrivel.HUD.RedeemCode;

namespace Fenrivel.HUD.DailyBonus
{
	/// <summary>
	/// Shows the login bonus the server sent with the profile ("LoginBonus": its type and the count
	/// of each item, e.g. "Coin": 100), one item per popup once no loading screen or other popup is
	/// up, and then clears it from the profile. The server has already added it to the money.
	/// </summary>
	public class DailyBonusNotice
	{
		private PopupManager _popupManager;
		private LoadingSceneHUD _loadingSceneHUD;
		private List<KeyValuePair<string, int>> _pendingItems = new List<KeyValuePair<string, int>>();

		public DailyBonusNotice(PopupManager popupManager, LoadingSceneHUD loadingSceneHUD)
		{
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;
		}

		public void Update()
		{
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			if (!string.IsNullOrEmpty(profile.m_bonusTypeName))
			{
				_pendingItems.AddRange(profile.m_loginBonusDict);
				profile.OnFinishedShowDailyBonus();
			}
			if (_pendingItems.Count > 0 && (_loadingSceneHUD == null || !_loadingSceneHUD.m_isLoading) && !_popupManager.IsShowAnyPopup())
			{
				KeyValuePair<string, int> item = _pendingItems[0];
				_pendingItems.RemoveAt(0);
				_popupManager.ShowPopup(typeof(RedeemItemPopUp), string.Format(GameLocalizationManager.GetTranslateText(item.Key + "Pack"), item.Value), item.Key.ToLower() + "_pack");
			}
		}
	}
}
