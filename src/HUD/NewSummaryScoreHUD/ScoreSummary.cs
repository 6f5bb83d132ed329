/*
 * Holds the read-only results of one run, handed to the summary screen as a scene message; note
 * the constructor takes the old high score first. Besides the stored values it derives whether the
 * run set a new high score.
 */
using UnityEngine;

using Fenrivel.BikePlayer;

namespace Fenrivel.HUD.NewSummaryScoreHUD
{
	public struct ScoreSummary
	{
		private int _baseScore;
		private int _finalScore;
		private int _nutCoin;
		private float _distance;
		private int _oldHighScore;
		private float _upgradeValue;
		private EUpgradeType _upgradeType;

		public ScoreSummary(int oldHighScore, int baseScore, int finalScore, int nutCoin, float distance, EUpgradeType upgradeType, float upgradeValue)
		{
			_oldHighScore = oldHighScore;
			_baseScore = baseScore;
			_finalScore = finalScore;
			_nutCoin = nutCoin;
			_distance = distance;
			_upgradeType = upgradeType;
			_upgradeValue = upgradeValue;
		}

		public int m_baseScore
		{
			get
			{
				return _baseScore;
			}
		}

		public int m_finalScore
		{
			get
			{
				return _finalScore;
			}
		}

		public int m_nutCoin
		{
			get
			{
				return _nutCoin;
			}
		}

		public float m_distance
		{
			get
			{
				return _distance;
			}
		}

		public int m_oldHighScore
		{
			get
			{
				return _oldHighScore;
			}
		}

		/// <summary>
		/// True only when the final score is strictly greater than the old high score, so 500
		/// against an old 500 is false.
		/// </summary>
		public bool m_DoWeGetNewHighScore
		{
			get
			{
				return _oldHighScore < _finalScore;
			}
		}

		public float m_upgradeValue
		{
			get
			{
				return _upgradeValue;
			}
		}

		public EUpgradeType m_upgradeType
		{
			get
			{
				return _upgradeType;
			}
		}
	}
}
