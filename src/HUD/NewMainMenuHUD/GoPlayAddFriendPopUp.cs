using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// Shown by the add-friend button to a player not signed in with Facebook: friends are invited
	/// through Facebook only. The OK button closes it.
	/// </summary>
	public class GoPlayAddFriendPopUp : Popup
	{
		[SerializeField] private ButtonCallBack _okButtonCallback;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_okButtonCallback.m_OnClick += Hide;
		}
	}
}
