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

		/// <summary>The plane through inPoint facing inNormal.</summary>
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			m_Normal = inNormal.normalized;
			m_Distance = d;
		}

		/// <summary>The plane through three points; its normal is Cross(b - a, c - a), normalised.</summary>
		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			m_Normal = Vector3.Cross(b - a, c - a).normalized;
			m_Distance = -Vector3.Dot(m_Normal, a);
		}

		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		/// <summary>
		/// Intersects a ray with the plane. Returns true when the ray hits it going forward, with
		/// enter the distance along the ray; a parallel ray gives false and enter 0; a plane behind
		/// the origin gives false and a negative enter.
		/// </summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, m_Normal);
			float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(along, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}
}
