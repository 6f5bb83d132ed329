/*
 * Popup with inputs for an event leaderboard name and a code that is compared with a serialized
 * value. Start wires the start, close and list buttons and gets the leaderboard manager from the
 * factory. Show clears the message label and both inputs each time, so earlier entries do not
 * carry over. The close button hides the popup.
 */
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class EventLeaderboardPopup : Popup
	{
		[SerializeField]
		private string _securityCode;

		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private ButtonCallBack _listButton;

		[SerializeField]
		private ButtonCallBack _startButton;

		[SerializeField]
		private ButtonCallBack _closeButton;

		[SerializeField]
		private UIInput _securityCodeInput;

		[SerializeField]
		private UIInput _leaderboardUIInput;

		private OnlineLeaderboardManager _onlineLeaderboardManager;

		protected override void Start()
		{
			base.Start();

			_startButton.m_OnClick += OnStartButtonClick;
			_closeButton.m_OnClick += OnCloseButtonClick;
			_listButton.m_OnClick += OnListbuttonClick;
			_onlineLeaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();
		}

		public override void Show()
		{
			base.Show();

			_messageLabel.text = string.Empty;
			_leaderboardUIInput.text = string.Empty;
			_securityCodeInput.text = string.Empty;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
		}

		private void OnCloseButtonClick()
		{
			Hide();
		}

		private bool TestSecurityCode()
		{
			// Upper-casing both sides makes the match case-insensitive; for example, input "abc"
			// matches a stored "ABC". The result is written to the message label as well as
			// returned.
			if (_securityCodeInput.text.ToUpper() == _securityCode.ToUpper())
			{
				_messageLabel.text = "Success";
				return true;
			}
			else
			{
				_messageLabel.text = "Failed: Invalid Security Code";
				return false;
			}
		}

		private void OnStartButtonClick()
		{
		}

		private void OnListbuttonClick()
		{
		}
	}
}
