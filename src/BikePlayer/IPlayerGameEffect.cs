/*
 * Declares two read views of the player: its active effects with speed, energy and coin modifiers,
 * and its place along the track spline.
 */
using UnityEngine;


namespace Fenrivel.BikePlayer
{
	public interface IPlayerGameEffect
	{
		bool m_IsFastForward { get; }
		bool m_IsInvincible { get; }
		bool m_IsPassThrough { get; }
		bool m_HasCoinMagnet { get; }

		void AddEnergy( float energyValue );
		/// <summary>
		/// The speed modifier is the only member here with a setter, so callers can change it as
		/// well as read it.
		/// </summary>
		float m_SpeedModifier { get; set; }
		int		m_coinCollectedMultiply { get; }
		EDifficultyScore	m_currentBlockDifficultyScore {get;}
	}

	public interface IPlayerSplineInfo
	{
		int		m_nodeIdx { get; }
		float	m_normalizedSplinePos { get; }
		Vector3	m_currentSplineTangent { get; }
		Vector3	m_currentSplinePosition { get; }
	}
}
