/*
 * Lists what can lock content; ECLT_NONE is -1, so the real lock kinds count from 0 to 7.
 */
using UnityEngine;

namespace Fenrivel.ContentLock
{
	public enum EContentLockType
	{
		ECLT_NONE = -1,
		ECLT_LEVEL,
		ECLT_SCORE_LEVEL,
		ECLT_ENERGY_LEVEL,
		ECLT_OUTFIT_COUNT,
		ECLT_TRICK_COUNT,
		ECLT_FRIEND_COUNT,
		ECLT_FOREVER,
		ECLT_PLAY_COUNT,
	}
}
