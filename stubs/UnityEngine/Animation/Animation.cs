// Stand-in for the Unity engine's animation clips and legacy Animation component (not the real engine): names, lengths and play state; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	/// <summary>An animation asset: a name and a length (1 second for the stand-in).</summary>
	public sealed class AnimationClip : Object
	{
		private float m_Length = 1f;

		private WrapMode m_WrapMode;

		public AnimationClip()
		{
		}

		public float length
		{
			get { return m_Length; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public bool empty
		{
			get { return false; }
		}
	}

	/// <summary>Play state of one clip in a legacy Animation component.</summary>
	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;

		internal string m_Name;

		internal bool m_Enabled;

		internal double m_StartTime;

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public float weight { get; set; } = 1f;

		public WrapMode wrapMode { get; set; }

		public float speed { get; set; } = 1f;

		public int layer { get; set; }

		public float length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		public float time
		{
			get { return m_Enabled ? (float)(Time.s_Time - m_StartTime) * speed : 0f; }
			set { m_StartTime = Time.s_Time - value / (speed == 0f ? 1f : speed); }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	/// <summary>Legacy animation player: tracks which clip plays and for how long (game time).</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private AnimationClip m_Clip;

		private bool m_PlayAutomatically = true;

		private WrapMode m_WrapMode;

		private AnimationClip[] m_Animations = new AnimationClip[0];

		[NonSerialized]
		private Dictionary<string, AnimationState> m_States;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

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
			s.wrapMode = m_WrapMode;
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

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States.Values)
				{
					if (IsRunning(s))
					{
						return true;
					}
				}
				return false;
			}
		}

		private static bool IsRunning(AnimationState s)
		{
			if (!s.m_Enabled)
			{
				return false;
			}
			if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever)
			{
				return true;
			}
			return s.time < s.length;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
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

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in States.Values)
			{
				s.m_Enabled = false;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.m_Enabled = false;
			}
		}

		public void Sample()
		{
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
