// Stand-in for UnityEngine's Color (not the real engine): plain colour maths for the game's code.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// An RGBA colour with float channels, normally 0..1. == compares approximately;
	/// Equals compares exactly. new Color() is all zero (clear black).
	/// </summary>
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>Alpha is 1.</summary>
		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }

		/// <summary>Approximate: true when the channels differ by a vector shorter than 1e-5.</summary>
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r;
			float dg = lhs.g - rhs.g;
			float db = lhs.b - rhs.b;
			float da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < Vector4.kEpsilon * Vector4.kEpsilon;
		}

		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Color other)
		{
			return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
		}

		public override bool Equals(object other)
		{
			return other is Color && Equals((Color)other);
		}

		public override int GetHashCode()
		{
			return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
		}

		/// <summary>"RGBA(r, g, b, a)" with three decimals, e.g. "RGBA(1.000, 0.000, 0.000, 1.000)".</summary>
		public override string ToString()
		{
			return ToString("F3");
		}

		public string ToString(string format)
		{
			return "RGBA(" + r.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ g.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ b.ToString(format, CultureInfo.InvariantCulture) + ", "
				+ a.ToString(format, CultureInfo.InvariantCulture) + ")";
		}
	}
}
