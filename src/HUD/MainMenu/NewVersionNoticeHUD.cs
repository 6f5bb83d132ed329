/*
 * Popup that shows the current and the new version number. On Android its store button opens the
 * store page and then hides the popup; the close button, and the store button on other platforms,
 * only hide it.
 */
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Factory;

namespace Fenrivel.HUD.MainMenu
{
	public class NewVersionNoticeHUD : Popup
	{
		[SerializeField] private ButtonCallBack _openStoreCallback;
		[SerializeField] private ButtonCallBack _closeCallback;
		[SerializeField] private UILabel _currentVersionNumber;
		[SerializeField] private UILabel _newVersionNumber;
		
		protected override void	OnInitialize()
		{
			base.OnInitialize();
			
			_openStoreCallback.m_OnPress	= OnOpenStoreCallback;
			_closeCallback.m_OnPress		= OnCloseCallback;
		}
		
		public override void Setting(params object[] setting)
		{
			base.Setting(setting);
			
			// Values that are not strings become null label text through the as cast, and fewer
			// than two values throws an index error.
			_currentVersionNumber.text	= setting[0] as string;
			_newVersionNumber.text		= setting[1] as string;
		}
		
		private void OnCloseCallback(bool isPress)
		{
			// isPress is not checked, so the popup hides on any call.
			Hide ();
		}
		
		private void OnOpenStoreCallback(bool isPress)
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				Application.OpenURL("market://details?id=com.example.bikegame");
				Hide ();
			}
			else
			{
				Hide ();
			}
		}
		
	}
}
