/*
 * Gathers small enums for bike player state, input and upgrades, plus two callbacks that report a
 * focus moving from one obstacle or trigger to another.
 */
using UnityEngine;

using Fenrivel.Level;
using Fenrivel.Events.Trigger;

namespace Fenrivel.BikePlayer
{
	public enum EAttackPositionFocus
	{
		NONE,
		OBSTACLE,
		TURN,
		TRICK,
	}

	public enum EBikeMoving
	{
		STOP,
		MOVING,
		FALL,
	}

	public enum EDeadAnimation
	{
		NONE,
		DIE_NORMAL,
		KILL_BY_BEAST,
		RUN_OUT_OF_ENERGY,
	}

	public enum EInputTrackType
	{
		NONE,
		JUMP,
		DUCK,
	}

	public enum EOffSetX
	{
		NONE,
		LEFT,
		RIGHT,
	}

	public enum ESideStepDir
	{
		NONE,
		LEFT,
		RIGHT,
	}

	public enum EUpgradeType
	{
		/// <summary>
		/// EUK_INVALID is -1, so the seven real upgrades are numbered from 0 to 6.
		/// </summary>
		EUK_INVALID = -1,
		EUK_ENERGY,
		EUK_XP,
		EUK_COIN,
		EUK_TIRELESS,
		EUK_TRICK_TIME,
		EUK_SCORE,
		EUK_DAMAGE_REDUCTION,
	}

	public delegate void OnChangeFocusObstacle( ObstacleInfo lostFocus, ObstacleInfo newFocus );
	public delegate void OnChangeFocusTriggerEvent( TriggerEventBehaviour lostFocus, TriggerEventBehaviour newFocus );
}
