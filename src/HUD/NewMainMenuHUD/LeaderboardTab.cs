/*
 * Two-tab switch between this week's and last week's leaderboard. The selected tab is whichever
 * button has the smaller local z. Clicking the other tab swaps the two z values and reports the
 * new choice through me_onTabChange. OnEnable reports the current choice so listeners match it
 * whenever the tabs are shown.
 */
using Fenrivel.Factory;
using Fenrivel.Facebook;
using Fenrivel.Online;
using System;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class LeaderboardTab : MonoBehaviour
    {
		public bool			 						m_currentSeason
		{
			get {
				// True when the this-week button's z is smaller; equal z values read as last week.
				return _thisWeekTransform.localPosition.z < _lastWeekTransform.localPosition.z;
			}
		}
		public Action<bool>							me_onTabChange;

		[SerializeField]
		private ButtonCallBack 						_thisWeekButtonCallBack;
		[SerializeField]
		private ButtonCallBack						_lastWeekButtonCallBack;

		private Transform							_thisWeekTransform;
		private Transform							_lastWeekTransform;
		private FacebookManager						_facebookManager;


		private void Awake()
		{
			_facebookManager = ApplicationFactory.GetFacebookManager();

			_thisWeekTransform = _thisWeekButtonCallBack.transform;
			_lastWeekTransform = _lastWeekButtonCallBack.transform;

			_thisWeekButtonCallBack.m_OnClick += OnClickThisWeek;
			_lastWeekButtonCallBack.m_OnClick += OnClickLastWeek;
		}


		private void OnClickThisWeek()
		{
			// Clicking the tab that is already selected does nothing.
			if (m_currentSeason == false)
			{
				SwitchLeaderboardDepth();

				if (me_onTabChange != null)
				{
					me_onTabChange(true);
				}
			}
		}


		private void SwitchLeaderboardDepth()
		{
			Vector3 thisWeekDephPos = _thisWeekTransform.localPosition;
			Vector3 lastWeekDephPos = _lastWeekTransform.localPosition;

			// Swaps only z; x and y stay in place.
			float i = thisWeekDephPos.z;
			thisWeekDephPos.z = lastWeekDephPos.z;
			lastWeekDephPos.z = i;

			_lastWeekTransform.localPosition = lastWeekDephPos;
			_thisWeekTransform.localPosition = thisWeekDephPos;
		}


		private void OnClickLastWeek()
		{
			if (m_currentSeason == true)
			{
				SwitchLeaderboardDepth();

				if (me_onTabChange != null)
				{
					me_onTabChange(false);
				}
			}
		}


		private void OnEnable()
		{
			if (me_onTabChange != null)
			{
				me_onTabChange(m_currentSeason);
			}
		}


		private void OnDestroy()
		{
			// Drops the subscribers so a destroyed tab keeps no references to them.
			me_onTabChange = null;
		}
    }
}
