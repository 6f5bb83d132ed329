/*
 * Defines difficulty scores from 0 to 10 and a read view of the current difficulty: level, chance
 * per score, bike speed, obstacle timing and time left before the next level.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Level;

namespace Fenrivel
{
	/// <summary>
	/// EASY aliases SCORE_0 and SCORE_MAX aliases SCORE_10, so the enum has eleven distinct values,
	/// 0 to 10, despite thirteen names.
	/// </summary>
	public enum EDifficultyScore
	{
		SCORE_0,
		EASY = SCORE_0,
		SCORE_1,
		SCORE_2,
		SCORE_3,
		SCORE_4,
		SCORE_5,
		SCORE_6,
		SCORE_7,
		SCORE_8,
		SCORE_9,
		SCORE_10,
		SCORE_MAX = SCORE_10
	}

	public interface IGameDifficultyInfo
	{
		int m_currentDifficultyLevel { get; }
		Dictionary<EDifficultyScore, int> m_currentDifficultyScoreChanceMap { get; }
		float m_currentBikeSpeed { get; }
		float m_currentTimeDurationForNextObstacle { get; }
		float m_timeLeftBeforeNextLevel { get; }
		/// <summary>
		/// The only settable member, so callers can switch difficulty updates on or off.
		/// </summary>
		bool m_enableUpdateDifficultyInfo { get; set; }
	}
}
