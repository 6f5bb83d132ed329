// Stand-in for UnityEngine's Plane (not the real engine): plain maths for the game's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// An infinite plane: the points p with Dot(normal, p) + distance == 0. The normal has
	/// length 1 and points to the plane's positive side.
	/// </summary>
	[Serializable]
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;
	}
}
