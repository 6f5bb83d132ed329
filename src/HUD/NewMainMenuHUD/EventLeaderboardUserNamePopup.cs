/*
 * Popup asking for a leaderboard user name. The enter button trims the input. A non-empty name is
 * passed to the handler set through SetPopupCallback and the popup hides; an empty name shows an
 * error and keeps the popup open.
 */
using Fenrivel.Config;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class EventLeaderboardUserNamePopup : Popup
	{
		[SerializeField]
		private ButtonCallBack _enterGameButton;

		[SerializeField]
		private UIInput _leaderboardUIInput;

		[SerializeField]
		private UILabel _errorLabel;

		public event System.Action<string> me_userNameInputComplete;

		public void SetPopupCallback (System.Action<string> callback)
		{
			// Assignment replaces any handlers added with += instead of adding to them.
			me_userNameInputComplete = callback;
		}

		protected override void Start()
		{
			base.Start();

			_enterGameButton.m_OnClick += OnEnterGameButtonClick;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
		}

		private void OnCloseButtonClick()
		{
			Hide();
		}

		private void OnEnterGameButtonClick()
		{
			string userInput = _leaderboardUIInput.text;
			// Trimming first means input made only of spaces counts as empty.
			userInput = userInput.Trim();

			if (userInput != string.Empty)
			{
				if (me_userNameInputComplete != null)
				{
					me_userNameInputComplete.Invoke(userInput);
				}
				Hide();
			}
			else
			{
				_errorLabel.text = "Name Cannot Be Empty.";
			}
		}
	}
}
