using System;
using Fenrivel.AWS;
using Fenrivel.Online;

namespace Fenrivel
{
	/// <summary>
	/// Time left until the weekly leaderboard reset. The game server gives the start of the current
	/// week, which ends seven days later; once it has ended, the new week's start is asked for and
	/// the leaderboards are refreshed.
	/// </summary>
	public class ResetScoreCountDown
	{
		private readonly AWSElasticBeanStalk _awsElasticBeanStalk;
		private readonly OnlineLeaderboardManager _leaderboardManager;
		private DateTime _resetTime;
		private bool _isRequesting;

		public ResetScoreCountDown(AWSElasticBeanStalk awsElasticBeanStalk, OnlineLeaderboardManager leaderboardManager)
		{
			_awsElasticBeanStalk = awsElasticBeanStalk;
			_leaderboardManager = leaderboardManager;
			RequestWeekStart();
		}

		public bool m_isReady { get; private set; }

		public TimeSpan m_timeTillReset
		{
			get
			{
				TimeSpan left = _resetTime - DateTime.Now;
				if (left > TimeSpan.Zero)
				{
					return left;
				}
				if (!_isRequesting)
				{
					RequestWeekStart();
				}
				return TimeSpan.Zero;
			}
		}

		private void RequestWeekStart()
		{
			_isRequesting = true;
			_awsElasticBeanStalk.API("/getCurrentWeekTimestamp", res =>
			{
				_isRequesting = false;
				if (string.IsNullOrEmpty(res.m_error))
				{
					DateTime resetTime = DateTime.Parse(res.m_text).AddDays(7);
					if (m_isReady && resetTime > _resetTime)
					{
						_leaderboardManager.RefreshIfLastRefreshTimeAgo(0);
					}
					_resetTime = resetTime;
					m_isReady = true;
				}
			});
		}
	}
}
