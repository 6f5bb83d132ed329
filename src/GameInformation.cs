/*
 * Gives read-only access to the running game's state, such as distance, coins, score, speed,
 * energy, tricks, difficulty, lives, wrenches, pause flags and helper managers, and declares a
 * separate real-time clock interface. The coin count and score use the anti-cheat library's
 * obscured types, which keep those values encrypted in memory instead of as plain numbers.
 */
using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.BikePlayer;
using Fenrivel.Level;

namespace Fenrivel
{
	public interface IGameInformation
	{
		float 							m_totalDistance { get; }
		ObscuredUInt 					m_coinCount { get; }
		string							m_eventRequestMessage { get; }
		float 							m_speed { get; }
		int								m_speedUpAccelator { get; }
		float							m_energyValue { get; }
		float							m_energyPercentage { get; }

		List<Trick.ETrick> 				m_availableTricks { get; }
		float 							m_trickDurationMax { get; }
		float							m_extraEnergy { get; }
		float							m_playedTime { get; }
		IGameDifficultyInfo				m_difficultyInfo { get; }

		/// <summary>
		/// Lives and total wrenches are unsigned, so they cannot hold negative values, while the
		/// wrenches needed to continue is a plain int.
		/// </summary>
		uint							m_playerLifeCount { get; }
		uint							m_totalWrenchCounts { get; }
		int								m_wrenchNumberToContinue { get; }

		ObscuredInt						m_score { get; }
		int								m_scoreItemScoreValue { get; }
		int								m_coinItemScoreValue { get; }

		GameManager.EState				m_gameManagerState { get; }
		Vector3							m_currentTangentDirection { get; }
		Vector3							m_currentPlayerPosition { get; }

		bool							m_isPausing { get; }
		bool							m_isPausedByInGameMenu { get; }

		ISkillManager					m_skillManager { get; }

		bool							m_haveInvincibleEffect { get; }
		bool							m_haveFastStartEffect { get; }
		bool							m_changeLevelByScore { get; }

		int								m_gameLevelIndex { get; }

		TutorialManager					m_tutorialManager { get; }
		AutoPlayerManager				m_autoPlayerManager { get; }

		int								m_trickComboMax { get; }

		string							m_debugString { get; }
	}

	public interface IRealTimeData
	{
		float m_realTime { get; }
		float m_realTimeDelta { get; }
	}
}
