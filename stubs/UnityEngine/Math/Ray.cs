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

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		/// <summary>The point distance units along the ray.</summary>
		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		/// <summary>"Origin: (x, y, z), Dir: (x, y, z)" with one decimal.</summary>
		public override string ToString()
		{
			return "Origin: " + m_Origin.ToString() + ", Dir: " + m_Direction.ToString();
		}
	}
}
