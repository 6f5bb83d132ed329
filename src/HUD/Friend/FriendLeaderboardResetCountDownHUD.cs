/*
 * Shows the time left until the leaderboard score reset, read from a countdown built in Awake from
 * the web backend and leaderboard manager objects. The label reads Loading... until the countdown
 * reports that it is ready.
 */
using UnityEngine;
using Fenrivel.AWS;
using Fenrivel.Factory;
using System;
using Fenrivel.Online;

namespace Fenrivel.HUD.Friend
{
	public class FriendLeaderboardResetCountDownHUD : MonoBehaviour
	{
		public UILabel 					m_countDownLabel;
		
		private bool 					_isInitialized;
		private ResetScoreCountDown 	_countDown;
		
		private void Awake ()
		{
			AWSElasticBeanStalk 	awsElasticBeanstalk = ApplicationFactory.GetAWSElasticBeanStalk();
			OnlineLeaderboardManager leaderboardManager = ApplicationFactory.GetOnlineLeaderboardManager();
			
			_countDown = new ResetScoreCountDown (awsElasticBeanstalk , leaderboardManager);
			m_countDownLabel.text = "Loading...";
		}
		
		private void Update ()
		{
			if(_countDown == null || !_countDown.m_isReady)
				return ;
			
			TimeSpan span  	  = _countDown.m_timeTillReset;
			
			// Formats days, then zero-padded hours, minutes and seconds. For example, 2 days, 3
			// hours, 4 minutes and 5 seconds shows as 2 Days 03:04:05.
			m_countDownLabel.text = String.Format("{0} Days {1:00}:{2:00}:{3:00}" , span.Days , span.Hours , span.Minutes , span.Seconds);
		}	
	}
}
