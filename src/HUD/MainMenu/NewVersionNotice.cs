/*
 * Polled from MainMenuHUD.Update, it opens the new-version popup at most once per run, after a
 * checker reports a newer version while no scene is loading and no popup is showing.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Loading;
using Fenrivel.Version;

namespace Fenrivel.HUD.MainMenu
{
	public class NewVersionNotice
	{
		private BundleVersionChecker _bundleVersionChecker;
		private PopupManager _popupManager;
		private LoadingSceneHUD _loadingSceneHUD;
		/// <summary>
		/// Static, so it outlives scene reloads and new instances of this class.
		/// </summary>
		private static bool _alreadyShowNotice;
		
		public NewVersionNotice(	BundleVersionChecker bundleVersionChecker,
							 		PopupManager popupManager,
			                 		LoadingSceneHUD loadingSceneHUD)
		{
			_bundleVersionChecker = bundleVersionChecker;
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;
		}
		
		static NewVersionNotice()
		{
			_alreadyShowNotice = false;
		}
		
		public void Update()
		{
			if(_bundleVersionChecker != null
				&& !_loadingSceneHUD.m_isLoading
				&& _bundleVersionChecker.CheckNewVersion() == EVersionCheck.NEW_VERSION_IS_AVAILABLE
				&& _popupManager.IsShowAnyPopup() == false
				&& _alreadyShowNotice == false)
			{
				_alreadyShowNotice = true;

				// Passes the current version then the latest as setting[0] and setting[1] for
				// NewVersionNoticeHUD; dropping the checker ends further checks.
				_popupManager.ShowPopup(typeof(NewVersionNoticeHUD), _bundleVersionChecker.m_currentVersion, _bundleVersionChecker.m_lastestVersion);
				_bundleVersionChecker = null;
			}
		}
	}
}
