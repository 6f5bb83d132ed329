/*
 * Shows a friend leaderboard made of a fixed set of top rows, a user row, a divider and a tab that
 * selects the time period. Initialize stores the managers, sets the tab to this week, hides
 * everything and marks a refresh, and a tab change also marks one. Update keeps this panel at the
 * background's position on every frame. Once initialized, it redraws only when a refresh is
 * pending and the leaderboard manager reports that scores are ready, so earlier requests wait for
 * the data.
 */
using UnityEngine;
using Fenrivel.Online;
using Fenrivel.Factory;
using System;

namespace Fenrivel.HUD.Friend
{
	public class FriendLeaderboardHUD : MonoBehaviour
	{
		public UILabel 	 				m_messageLabel;
		public Texture2D				m_defaultProfilePicture;
		public Transform				m_scoreboardBackgroundTrans;

		private bool					_isInitialized;
		private bool					_toUpdate;
		
		public FriendLeaderboardRowHUD[] 	m_topScoreRowHUDs;
		public FriendLeaderboardRowHUD		m_userRowHUDs;
		public GameObject					m_dividedBar;

		[SerializeField] private FriendLeaderboardTab	_friendLeaderboardTab;
		
		private OnlineLeaderboardManager				_leaderboardManager;
		private GameOnlineManager						_gameOnlineManager;
		private Transform 								_cachTransform;

		/// <summary>
		/// Forwards subscriptions straight to the tab's event, so listeners hear tab changes
		/// directly.
		/// </summary>
		public event Action<ELeaderboardTimestamp> 		me_onLeaderboardTimestampChanged
		{
			add 	{_friendLeaderboardTab.me_onLeaderboardTimestampChange += value;}
			remove 	{_friendLeaderboardTab.me_onLeaderboardTimestampChange -= value;}
		}

		public ELeaderboardTimestamp 					m_leaderboardTimestamp{get { return _friendLeaderboardTab.m_timestamp; }}
		
		private void Awake ()
		{
			_cachTransform = transform;
		}
		
		public void Initialize(GameOnlineManager gameOnlineManager , OnlineLeaderboardManager leaderboardManager)
		{
			// Later calls are ignored, which keeps the tab handler from being subscribed twice.
			if(!_isInitialized)
			{
				_isInitialized 							= true;
				_leaderboardManager						= leaderboardManager;
				_gameOnlineManager 						= gameOnlineManager;

				_friendLeaderboardTab.Initialize(ELeaderboardTimestamp.THIS_WEEK);
				_friendLeaderboardTab.me_onLeaderboardTimestampChange += OnTimestampTabChange;
				
				Show(false);
				MarkForUpdateUI();
			}
		}

		private void Show(bool show)
		{
			for(int i = 0 ; i < m_topScoreRowHUDs.Length ; i++)
				m_topScoreRowHUDs[i].gameObject.SetActive(show && true);

			m_userRowHUDs.gameObject.SetActive(show && true);
			m_dividedBar.gameObject.SetActive(show);

			_friendLeaderboardTab.Show(show);
		}

		public void MarkForUpdateUI ()
		{
			_toUpdate = true;
		}

		private void OnTimestampTabChange (ELeaderboardTimestamp timestamp)
		{
			MarkForUpdateUI();
		}
		
		private void AssignScoreToRow (FriendLeaderboardRowHUD row , OnlineScoreObj score)
		{
			row.m_name 					= score.m_userName;
			row.m_rank 					= score.m_rank;
			row.m_score 				= score.m_score;

			row.m_profilePicture		= score.m_profilePicture;
		}
		
		private void UpdateLeaderboard ()
		{
			Show(true);
			
			System.Collections.ObjectModel.ReadOnlyCollection<OnlineScoreObj> scores = null;
			OnlineScoreObj? userScore = null;
			
			// This week and global this month read the current scores, and every other period
			// reads the previous scores. In both cases the user's score is fetched by the selected
			// period.
			if(m_leaderboardTimestamp == ELeaderboardTimestamp.THIS_WEEK || 
			   m_leaderboardTimestamp == ELeaderboardTimestamp.GLOBAL_THIS_MONTH)
			{
				scores					= _leaderboardManager.GetCurrentScores ();
				userScore				= _leaderboardManager.GetCurrentUserScore(m_leaderboardTimestamp);
			}
			else
			{
				scores					= _leaderboardManager.GetPreviousScores();
				userScore 				= _leaderboardManager.GetCurrentUserScore (m_leaderboardTimestamp);
			}
			
			// Rows beyond the score count are hidden. For example, with five rows and three
			// scores, rows 0 to 2 are filled and rows 3 and 4 are hidden.
			for(int i = 0 ; i < m_topScoreRowHUDs.Length ; i++)
			{
				FriendLeaderboardRowHUD rowHUD = m_topScoreRowHUDs[i];
				if(i < scores.Count)
				{
					rowHUD.gameObject.SetActive(true);
					AssignScoreToRow(rowHUD , scores[i]);
				}
				else
				{
					rowHUD.gameObject.SetActive(false);
				}
			}
			
			// When there is no user score, the row is hidden instead of keeping old values.
			if(userScore != null)
			{
				m_userRowHUDs.gameObject.SetActive(true);
				AssignScoreToRow(m_userRowHUDs , userScore.Value);
			}
			else
			{
				m_userRowHUDs.gameObject.SetActive(false);
			}
		}
		
		private void OnFacebookLogout ()
		{
			Show(false);
			MarkForUpdateUI();
		}
		
		private void AssignLabel()
		{
			
		}

		private void Update ()
		{
			
			// Runs before the initialization check, so the panel follows the background even
			// before Initialize is called.
			_cachTransform.localPosition = m_scoreboardBackgroundTrans.localPosition;
			
			if(!_isInitialized)
				return;

			// The rows are filled once the scores are ready.
			if(_toUpdate && _leaderboardManager.IsScoreReady())
			{
				// Cleared before the redraw, so a mark set later triggers one more pass.
				_toUpdate = false;
				UpdateLeaderboard ();
				AssignLabel ();
			}
		}

		private void OnDestroy ()
		{
			
		}
	}
}
