/*
 * Names the tutorial kinds, with NONE for no tutorial.
 */
using UnityEngine;

namespace Fenrivel
{
	public enum ETutorialType
	{
		NONE,
		HUD,
		TILT,
	}
}
