// Stand-in for the Unity engine's animation clips and legacy Animation component (not the real engine): names, lengths and play state; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animation asset: a name and a length (1 second for the stand-in).</summary>
	public sealed class AnimationClip : Object
	{
		private float m_Length = 1f;

		public AnimationClip()
		{
		}

		public float length
		{
			get { return m_Length; }
		}
	}

	/// <summary>Play state of one clip in a legacy Animation component.</summary>
	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;

		internal string m_Name;

		internal bool m_Enabled;

		internal double m_StartTime;
	}

	/// <summary>Legacy animation player: tracks which clip plays and for how long (game time).</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private AnimationClip m_Clip;

		private bool m_PlayAutomatically = true;

		private AnimationClip[] m_Animations = new AnimationClip[0];

		[NonSerialized]
		private Dictionary<string, AnimationState> m_States;

		private Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new Dictionary<string, AnimationState>();
					if (m_Clip != null)
					{
						AddState(m_Clip, m_Clip.name);
					}
					foreach (AnimationClip c in m_Animations)
					{
						if (c != null && !m_States.ContainsKey(c.name))
						{
							AddState(c, c.name);
						}
					}
				}
				return m_States;
			}
		}

		private AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = new AnimationState();
			s.m_Clip = c;
			s.m_Name = name;
			States[name] = s;
			return s;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return name != null && States.TryGetValue(name, out s) ? s : null;
			}
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				return false;
			}
			foreach (AnimationState other in States.Values)
			{
				other.m_Enabled = false;
			}
			s.m_Enabled = true;
			s.m_StartTime = Time.s_Time;
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States.Values).GetEnumerator();
		}

		internal override void OnEngineActivation(bool active)
		{
			if (active && m_PlayAutomatically && m_Enabled)
			{
				Play();
			}
		}
	}
}
