/*
 * Names the camera views: default, left, right and behind.
 */
using UnityEngine;

namespace Fenrivel.Camera
{
	public enum ECameraMode
	{
		DEFAULT,
		LEFT,
		RIGHT,
		BEHIND,
	}
}
