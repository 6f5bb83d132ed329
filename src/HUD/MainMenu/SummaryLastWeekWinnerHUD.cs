/*
 * Popup listing last week's top leaderboard entries. Setting takes an optional hide callback and
 * the leaderboard manager, enables the component and shows a loading message until scores are
 * ready. Update then polls the manager every frame; once scores are ready, it fills the row
 * widgets from the previous-week scores and disables itself. The OK button runs the hide callback
 * at most once, clears it and hides the popup.
 */
using Fenrivel.Online;
using UnityEngine;
using Fenrivel;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.WhilePlayHUD;

namespace Fenrivel.HUD.MainMenu
{
	public class SummaryLastWeekWinnerHUD : Popup
	{
		private OnlineLeaderboardManager _leaderboardManager;
		private bool _isSettingHUDYet = false;
		[SerializeField]
		private ButtonCallBack _okButtonCallback;
		[SerializeField]
		private UILabel _messageLabel;
		[SerializeField]
		private FacebookLeaderboardRowHUD[] _leaderboardRowHUDs;
		private System.Action _onHide;

		protected override void OnInitialize ()
		{
			base.OnInitialize();
			_okButtonCallback.m_OnPress = OnPressOK;
			// Stays disabled until Setting, so Update does not poll before a leaderboard manager
			// has been assigned.
			enabled = false;
		}
		
		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			
			// The hide callback may be null; OnPressOK skips it in that case.
			_onHide = setting[0] as System.Action;
			_leaderboardManager = setting[1] as OnlineLeaderboardManager;
			enabled = true;
			if (_leaderboardManager.IsScoreReady ())
			{
				_messageLabel.gameObject.SetActive (false);
			}
			else
			{
				_messageLabel.gameObject.SetActive (true);
				_messageLabel.text = GameLocalizationManager.GetTranslateText ("Loading");
				HideLeaderboardRows ();
			}
		}

		private void HideLeaderboardRows ()
		{
			for (int i = 0; i < _leaderboardRowHUDs.Length; i++)
			{
				_leaderboardRowHUDs[i].gameObject.SetActive (false);
			}
		}
		
		void OnPressOK (bool isPress)
		{
			if (!isPress)
			{
				enabled = false;
				if (_onHide != null)
				{
					_onHide.Invoke ();
					// Cleared after one call so that a later release cannot run it again.
					_onHide = null;
				}
				Hide ();
			}
		}
		
		/// <summary>
		/// Rows beyond the score count are hidden and scores beyond the row count are not shown.
		/// For example, 5 rows and 3 scores show rows 0–2 and hide rows 3–4.
		/// </summary>
		void SetUpSummaryHUD (System.Collections.ObjectModel.ReadOnlyCollection<OnlineScoreObj> scores)
		{
			if (scores.Count == 0)
			{
				_messageLabel.gameObject.SetActive (true);
				_messageLabel.text = GameLocalizationManager.GetTranslateText ("NoLastWeekWinners");
				HideLeaderboardRows ();
			}
			else
			{
				_messageLabel.gameObject.SetActive (false);

				for (int i = 0; i < _leaderboardRowHUDs.Length; i++)
				{
					if (i < scores.Count)
					{
						_leaderboardRowHUDs[i].gameObject.SetActive (true);
						_leaderboardRowHUDs[i].SetHUDInfo (scores[i].m_profilePicture, scores[i].m_score, scores[i].m_rank, scores[i].m_userName);
					}
					else
					{
						_leaderboardRowHUDs[i].gameObject.SetActive (false);
					}

				}
			}
		}
		
		void Update ()
		{
			if (_leaderboardManager.IsScoreReady())
			{
				// Disables the component before filling the rows, so the rows are filled only
				// once.
				enabled = false;
				SetUpSummaryHUD (_leaderboardManager.GetPreviousScores());
			}
		}
	}
}
