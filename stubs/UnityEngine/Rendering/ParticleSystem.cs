// Stand-in for the Unity engine's ParticleSystem (not the real engine): play state and settings over game time; no particles are simulated.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its settings and a play clock: isPlaying holds from Play until duration plus
	/// startLifetime have passed (forever when looping) or Stop. Simulate moves the clock and
	/// pauses, like Unity.
	/// </summary>
	public class ParticleSystem : Component
	{
		private float m_Duration = 5f;

		private bool m_Loop = true;

		private bool m_PlayOnAwake = true;

		private float m_StartLifetime = 5f;

		private float m_StartDelay;

		private bool m_EnableEmission = true;

		private float m_PlaybackSpeed = 1f;

		[NonSerialized]
		private bool m_Playing;

		[NonSerialized]
		private bool m_Paused;

		[NonSerialized]
		private bool m_Emitting;

		[NonSerialized]
		private double m_ClockStart;

		[NonSerialized]
		private float m_PausedTime;

		[NonSerialized]
		private double m_StopTime;

		[NonSerialized]
		private int m_Emitted;

		public float duration
		{
			get { return m_Duration; }
			set { m_Duration = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public float startLifetime
		{
			get { return m_StartLifetime; }
			set { m_StartLifetime = value; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		private float RawTime
		{
			get { return m_Paused ? m_PausedTime : (float)(Time.s_Time - m_ClockStart) * m_PlaybackSpeed; }
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused)
				{
					return false;
				}
				if (!m_Emitting)
				{
					if ((float)(Time.s_Time - m_StopTime) >= m_StartLifetime)
					{
						m_Playing = false;
						return false;
					}
					return true;
				}
				if (m_Loop)
				{
					return true;
				}
				// Non-looping playback ends by the clock alone, once startDelay + duration +
				// startLifetime have passed (0 + 5 + 5 = 10 seconds at the defaults), while Unity
				// ends it when the last live particle dies.
				if (RawTime >= m_StartDelay + m_Duration + m_StartLifetime)
				{
					m_Playing = false;
					return false;
				}
				return true;
			}
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			if (!withChildren || gameObject == null)
			{
				return new ParticleSystem[] { this };
			}
			return gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.PlaySelf();
			}
		}

		private void PlaySelf()
		{
			if (m_Paused)
			{
				m_Paused = false;
				m_ClockStart = Time.s_Time - m_PausedTime / (m_PlaybackSpeed == 0f ? 1f : m_PlaybackSpeed);
			}
			else if (!m_Playing || !m_Emitting)
			{
				m_ClockStart = Time.s_Time;
			}
			m_Playing = true;
			m_Emitting = true;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p.m_Playing && p.m_Emitting)
				{
					p.m_Emitting = false;
					p.m_StopTime = Time.s_Time;
				}
				p.m_Paused = false;
			}
		}

		/// <summary>Moves the clock by t seconds (from 0 when restart) and leaves the system paused.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			Simulate(t, withChildren, restart, true);
		}

		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				// The fixedTimeStep argument is ignored and only the clock moves, while Unity
				// steps the particle simulation, in fixed time increments when that argument is
				// true.
				float start = restart || !(p.m_Playing || p.m_Paused) ? 0f : p.RawTime;
				p.m_Playing = true;
				p.m_Emitting = true;
				p.m_Paused = true;
				p.m_PausedTime = start + t;
			}
		}

		internal override void OnEngineActivation(bool active)
		{
			if (active)
			{
				if (m_PlayOnAwake)
				{
					PlaySelf();
				}
			}
			else
			{
				m_Playing = false;
				m_Paused = false;
				m_Emitted = 0;
			}
		}
	}
}
