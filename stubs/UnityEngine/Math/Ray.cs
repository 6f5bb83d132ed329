// Stand-in for UnityEngine's Ray (not the real engine): plain maths for the game's code.
using System;

namespace UnityEngine
{
	/// <summary>A half-line from origin along direction (always stored with length 1).</summary>
	[Serializable]
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		/// <summary>"Origin: (x, y, z), Dir: (x, y, z)" with one decimal.</summary>
		public override string ToString()
		{
			return "Origin: " + m_Origin.ToString() + ", Dir: " + m_Direction.ToString();
		}
	}
}
