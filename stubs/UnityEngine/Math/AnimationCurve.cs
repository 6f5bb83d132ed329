// Stand-in for UnityEngine's AnimationCurve (not the real engine): plain curve maths for the game's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A curve through keys, evaluated with cubic Hermite interpolation between neighbouring keys
	/// (using each key's out/in tangents). Before the first key it gives the first key's value,
	/// after the last key the last key's value. A curve without keys evaluates to 0.
	/// </summary>
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		Keyframe[] m_Keys;

		/// <summary>A curve through keys (sorted by time).</summary>
		public AnimationCurve(params Keyframe[] keys)
		{
			SetKeys(keys);
		}

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		void SetKeys(Keyframe[] keys)
		{
			if (keys == null)
			{
				m_Keys = new Keyframe[0];
				return;
			}
			List<Keyframe> sorted = new List<Keyframe>(keys);
			// Stable sort by time, so keys given in order stay in order.
			m_Keys = new Keyframe[sorted.Count];
			int[] order = new int[sorted.Count];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(order, (a, b) =>
			{
				int c = sorted[a].time.CompareTo(sorted[b].time);
				return c != 0 ? c : a.CompareTo(b);
			});
			for (int i = 0; i < order.Length; i++)
			{
				m_Keys[i] = sorted[order[i]];
			}
		}

		/// <summary>The curve's value at time.</summary>
		public float Evaluate(float time)
		{
			int count = m_Keys.Length;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1 || time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[count - 1].time)
			{
				return m_Keys[count - 1].value;
			}
			int i = 0;
			while (i < count - 2 && time >= m_Keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			// An infinite tangent makes the curve hold its value until the next key (a step).
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public bool Equals(AnimationCurve other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (m_Keys.Length != other.m_Keys.Length)
			{
				return false;
			}
			for (int i = 0; i < m_Keys.Length; i++)
			{
				Keyframe a = m_Keys[i];
				Keyframe b = other.m_Keys[i];
				if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent)
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object o)
		{
			return Equals(o as AnimationCurve);
		}

		public override int GetHashCode()
		{
			int hash = m_Keys.Length;
			for (int i = 0; i < m_Keys.Length; i++)
			{
				hash = hash * 31 + m_Keys[i].time.GetHashCode() ^ m_Keys[i].value.GetHashCode();
			}
			return hash;
		}
	}
}
