/*
 * Drives the this-week and last-week tab pair. Initialize records the starting timestamp and hooks
 * both buttons. Each click that changes the timestamp updates the highlighted background and then
 * raises me_onLeaderboardTimestampChange with the new value. Clicking the tab that is already
 * selected does nothing.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using UnityEngine;
	using Fenrivel.Online;

	public class FriendLeaderboardTab : MonoBehaviour {

		[SerializeField]
		ButtonCallBack _thisWeekTab;
		[SerializeField]
		ButtonCallBack _lastWeekTab;
		[SerializeField]
		UISprite _thisWeekTabBackground;
		[SerializeField]
		UISprite _lastWeekTabBackground;

		[SerializeField]
		GameObject _thisWeekGO;
		[SerializeField]
		GameObject _lastWeekGO;

		Boolean _isInitialize;
		public ELeaderboardTimestamp m_timestamp { get; private set; }
		public event Action<ELeaderboardTimestamp> me_onLeaderboardTimestampChange;

		public void Initialize( ELeaderboardTimestamp timestamp ) {
			// Repeated calls are ignored, so the handlers are added only once and the first
			// timestamp given wins.
			if( _isInitialize == false ) {
				m_timestamp = timestamp;
				_isInitialize = true;
				_thisWeekTab.m_OnClick += OnClickThisWeekTab;
				_lastWeekTab.m_OnClick += OnClickLastWeekTab;
				UpdateTabBackground();
			}
		}
		public void Show( Boolean show ) {
			// Both panels take the same state; which week is selected is shown only by the tab
			// backgrounds.
			_thisWeekGO.SetActive( show );
			_lastWeekGO.SetActive( show );
		}

		void OnDestroy() {
			// Drops all listeners and unhooks the buttons so they no longer call into this
			// destroyed object.
			me_onLeaderboardTimestampChange = null;
			_thisWeekTab.m_OnClick -= OnClickThisWeekTab;
			_lastWeekTab.m_OnClick -= OnClickLastWeekTab;
		}

		void OnClickThisWeekTab() {
			if( m_timestamp != ELeaderboardTimestamp.THIS_WEEK ) {
				m_timestamp = ELeaderboardTimestamp.THIS_WEEK;
				UpdateTabBackground();
				if( me_onLeaderboardTimestampChange != null ) {
					me_onLeaderboardTimestampChange( m_timestamp );
				}
			}
		}
		void OnClickLastWeekTab() {
			if( m_timestamp != ELeaderboardTimestamp.LAST_WEEK ) {
				m_timestamp = ELeaderboardTimestamp.LAST_WEEK;
				UpdateTabBackground();
				if( me_onLeaderboardTimestampChange != null ) {
					me_onLeaderboardTimestampChange( m_timestamp );
				}
			}
		}

		/// <summary>
		/// For THIS_WEEK or LAST_WEEK exactly one background is active; any other timestamp leaves
		/// both hidden.
		/// </summary>
		void UpdateTabBackground() {
			_lastWeekTabBackground.gameObject.SetActive( m_timestamp == ELeaderboardTimestamp.LAST_WEEK );
			_thisWeekTabBackground.gameObject.SetActive( m_timestamp == ELeaderboardTimestamp.THIS_WEEK );
		}
	}
}
