/*
 * Splits audio into music and sound effects.
 */
using UnityEngine;

namespace Fenrivel.Audio
{
	public enum EAudioType
	{
		MUSIC,
		SOUND_EFFECT,
	}
}
