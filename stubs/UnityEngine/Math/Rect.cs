// Stand-in for UnityEngine's Rect (not the real engine): plain maths for the game's code.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// An axis-aligned 2D rectangle given by its corner (x, y) and its width and height
	/// (screen rectangles, GUI areas, texture reads).
	/// </summary>
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public float x
		{
			get { return m_XMin; }
			set { m_XMin = value; }
		}

		public float y
		{
			get { return m_YMin; }
			set { m_YMin = value; }
		}

		public float width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		/// <summary>Setting it moves the left edge and keeps the right edge.</summary>
		public float xMin
		{
			get { return m_XMin; }
			set
			{
				float oldMax = xMax;
				m_XMin = value;
				m_Width = oldMax - m_XMin;
			}
		}

		/// <summary>Setting it moves the bottom edge and keeps the top edge.</summary>
		public float yMin
		{
			get { return m_YMin; }
			set
			{
				float oldMax = yMax;
				m_YMin = value;
				m_Height = oldMax - m_YMin;
			}
		}

		public float xMax
		{
			get { return m_XMin + m_Width; }
			set { m_Width = value - m_XMin; }
		}

		public float yMax
		{
			get { return m_YMin + m_Height; }
			set { m_Height = value - m_YMin; }
		}

		/// <summary>True when point lies inside; the min edges count as inside, the max edges do not.</summary>
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Equals(Rect other)
		{
			return m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin)
				&& m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
		}

		public override bool Equals(object other)
		{
			return other is Rect && Equals((Rect)other);
		}

		public override int GetHashCode()
		{
			return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
		}

		/// <summary>"(x:0.00, y:0.00, width:10.00, height:5.00)".</summary>
		public override string ToString()
		{
			return "(x:" + m_XMin.ToString("F2", CultureInfo.InvariantCulture)
				+ ", y:" + m_YMin.ToString("F2", CultureInfo.InvariantCulture)
				+ ", width:" + m_Width.ToString("F2", CultureInfo.InvariantCulture)
				+ ", height:" + m_Height.ToString("F2", CultureInfo.InvariantCulture) + ")";
		}
	}
}
