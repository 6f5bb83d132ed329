using UnityEngine;
using Fenrivel.Level;
using GameAnalyticsSDK.Events;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// How early the rider answered the obstacle ahead: a jump or duck notes its distance to the
	/// focused obstacle, and a death that follows reports it to analytics.
	/// </summary>
	public class PlayerInputResponseTracker
	{
		private Player _player;
		private PlayerFocus _playerFocus;
		private GameManager _gameManager;
		private float _playerRadius;
		private EInputTrackType _trackType;
		private float _distance;

		public PlayerInputResponseTracker(Player player, PlayerFocus playerFocus, PlayerDeadManager deadManager, GameManager gameManager, float playerRadius)
		{
			_player = player;
			_playerFocus = playerFocus;
			_gameManager = gameManager;
			_playerRadius = playerRadius;
			deadManager.me_OnDead += OnDead;
		}

		public void Reset()
		{
			_trackType = EInputTrackType.NONE;
		}

		public void StartTracking(EInputTrackType trackType)
		{
			ObstacleInfo obstacle = _playerFocus.m_focusAttackPosObstacle;
			_trackType = obstacle != null ? trackType : EInputTrackType.NONE;
			if (obstacle != null)
			{
				_distance = (obstacle.m_position - _player.m_position).magnitude - _playerRadius;
			}
		}

		private void OnDead()
		{
			if (_trackType != EInputTrackType.NONE)
			{
				GA_Design.NewEvent(string.Format("InputResponse:{0}:Stage{1}", _trackType, _gameManager.m_gameLevelIndex), _distance);
				Reset();
			}
		}
	}
}
