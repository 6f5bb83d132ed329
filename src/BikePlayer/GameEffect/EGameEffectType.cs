/*
 * Lists the game effect kinds; MAXIMUM comes after the eight real effects, so its value, 8, equals
 * their count.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer.GameEffect
{
	public enum EGameEffectType
	{
		INVINCIBLE,
		COIN_MAGNET,
		MUD,
		FAST_FORWARD,
		PASS_THROUGH,
		COIN_BAG,
		ENERGY,
		FAST_START,
		MAXIMUM,
	}
}
