/*
 * Names the airborne states of the bike, with NONE for neither jump nor take-off.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.BikeInAir;

namespace Fenrivel.BikePlayer.BikeInAir
{
	public enum EBikeInAirState
	{
		NONE,
		JUMP,
		TAKE_OFF,
	}
}
