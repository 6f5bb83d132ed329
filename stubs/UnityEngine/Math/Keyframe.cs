// Stand-in for UnityEngine's Keyframe (not the real engine): plain data for the game's AnimationCurve.
using System;

namespace UnityEngine
{
	/// <summary>
	/// One key of an AnimationCurve: the value at a time, and the slopes (value per time unit)
	/// arriving at the key (inTangent) and leaving it (outTangent).
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public float inTangent
		{
			get { return m_InTangent; }
			set { m_InTangent = value; }
		}

		public float outTangent
		{
			get { return m_OutTangent; }
			set { m_OutTangent = value; }
		}
	}
}
