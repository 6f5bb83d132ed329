/*
 * Builds a queue of unlock notices in the constructor and drains it from Update. The constructor
 * walks every set of the virtual economy and every gesture pattern through CheckContent.
 * CheckContent records each unlocked id in a static set shared by all instances, and queues a
 * notice only for an id not seen before and only if that set already existed. Update then moves
 * the oldest notice into a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.ContentLock;
using Fenrivel.Customization;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Loading;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.ContentNoticeHUD
{
	/// <summary>
	/// Announces sets and tricks whose content lock has opened since the menu was last built, one
	/// GetOutfitPopup at a time once no loading screen or other popup is up. What is open the first
	/// time in a run is taken as already known.
	/// </summary>
	public class ContentNotice
	{
		private const float NOTICE_DURATION = 2.0f;

		/// <summary>
		/// Static, so the ids last across instances; null means no instance has been built yet in
		/// this run, which is how the constructor detects the first check.
		/// </summary>
		private static HashSet<string> _knownOpenContent;

		private PopupManager _popupManager;
		private LoadingSceneHUD _loadingSceneHUD;
		/// <summary>
		/// Icon and localisation key of each notice, oldest first; Update removes from index 0.
		/// </summary>
		private List<KeyValuePair<Texture2D, string>> _pendingNotices = new List<KeyValuePair<Texture2D, string>>();

		public ContentNotice(PopupManager popupManager, LoadingSceneHUD loadingSceneHUD)
		{
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;

			bool firstCheck = _knownOpenContent == null;
			if (firstCheck)
			{
				_knownOpenContent = new HashSet<string>();
			}
			foreach (VirtualGoodSetInfo set in ApplicationFactory.GetVirtualEconomicManager().m_modelSetGood.Values)
			{
				Texture2D icon;
				// Bike sets take the icon for the bike model; every other category uses the male
				// model's icon.
				set.GetVirtualGoodSetIcon(set.m_modelCategory == EModelCategory.BIKE ? EModelType.BIKE : EModelType.MALE, out icon);
				CheckContent(set.m_setID, set.GetContentLockInfo(), icon, set.m_setName, firstCheck);
			}
			var patterns = ApplicationFactory.GetTrickDataManager().GesturePatternEumerator();
			while (patterns.MoveNext())
			{
				GesturePattern pattern = patterns.Current.Value;
				// Tricks are keyed by their ETrick name in the same id set as the set IDs.
				CheckContent(pattern.m_trick.ToString(), pattern.m_contentLockInfo, pattern.m_icon, pattern.name, firstCheck);
			}
		}

		private void CheckContent(string id, ContentLockInfo lockInfo, Texture2D icon, string nameKey, bool firstCheck)
		{
			// Order matters. Add runs only for unlocked content and returns false for a known id,
			// so each id queues at most once. On the first check Add still runs, so content open
			// then is recorded without a notice. E.g. a set unlocked between two menu builds is
			// added and queued on the second build.
			if (lockInfo != null && !lockInfo.IsStillLocked() && _knownOpenContent.Add(id) && !firstCheck)
			{
				_pendingNotices.Add(new KeyValuePair<Texture2D, string>(icon, nameKey));
			}
		}

		public void Update()
		{
			// At most one notice per call, and only with no loading screen running and no popup
			// shown; a null loading HUD counts as not loading.
			if (_pendingNotices.Count > 0 && (_loadingSceneHUD == null || !_loadingSceneHUD.m_isLoading) && !_popupManager.IsShowAnyPopup())
			{
				KeyValuePair<Texture2D, string> notice = _pendingNotices[0];
				_pendingNotices.RemoveAt(0);
				GetOutfitPopup popup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
				// The name is stored as a key and translated only when shown, so the language
				// current at display time applies.
				popup.Setting(notice.Key, GameLocalizationManager.GetTranslateText(notice.Value), NOTICE_DURATION);
			}
		}
	}
}
