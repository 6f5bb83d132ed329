// Stand-in for UnityEngine's Color32 (not the real engine): plain colour maths for the game's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// An RGBA colour with byte channels 0..255. Converts implicitly to and from Color
	/// (channel / 255, and clamped channel * 255 rounded). Like Unity's, it has no == operator.
	/// </summary>
	[Serializable]
	public struct Color32 : IEquatable<Color32>
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		static byte ToByte(float channel)
		{
			return (byte)Math.Round(Mathf.Clamp01(channel) * 255f);
		}

		public bool Equals(Color32 other)
		{
			return r == other.r && g == other.g && b == other.b && a == other.a;
		}

		public override bool Equals(object other)
		{
			return other is Color32 && Equals((Color32)other);
		}

		public override int GetHashCode()
		{
			return r | (g << 8) | (b << 16) | (a << 24);
		}

		/// <summary>"RGBA(r, g, b, a)" with the byte values, e.g. "RGBA(128, 128, 128, 255)".</summary>
		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}
}
