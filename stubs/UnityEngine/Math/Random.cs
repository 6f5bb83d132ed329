// Stand-in for UnityEngine's Random (not the real engine): plain random numbers for the game's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity-style random numbers from one shared generator. Range(int, int) never returns its
	/// maximum; Range(float, float) and value can return either end. InitState makes the
	/// sequence repeatable.
	/// </summary>
	public static class Random
	{
		static System.Random s_Generator = new System.Random();
		static readonly object s_Lock = new object();

		/// <summary>Restarts the sequence from seed.</summary>
		public static void InitState(int seed)
		{
			lock (s_Lock)
			{
				s_Generator = new System.Random(seed);
			}
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get
			{
				const int steps = 1 << 24;
				int n;
				lock (s_Lock)
				{
					n = s_Generator.Next(steps + 1);
				}
				return n / (float)steps;
			}
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			float t = value;
			float result = min + (max - min) * t;
			if (t >= 1f)
			{
				result = max;
			}
			return result;
		}

		/// <summary>
		/// An int from min up to but not including max. When min equals max it returns min; when
		/// max is below min it returns a number in (max, min].
		/// </summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			long span = (long)max - min;
			long offset;
			lock (s_Lock)
			{
				offset = s_Generator.NextInt64(Math.Abs(span));
			}
			return (int)(span > 0 ? min + offset : min - offset);
		}
	}
}
