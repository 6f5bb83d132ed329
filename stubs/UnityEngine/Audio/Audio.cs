// Stand-in for the Unity engine's audio (not the real engine): sources remember what they play and for how long; no sound is made.
using System;

namespace UnityEngine
{
	/// <summary>A sound asset: a name and a length (1 second for the stand-in's placeholders).</summary>
	public sealed class AudioClip : Object
	{
		private float m_Length = 1f;

		private int m_Frequency = 44100;

		private int m_Channels = 2;

		internal AudioClip()
		{
		}

		internal static AudioClip Placeholder(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.m_Name = name ?? "";
			c.m_Length = length;
			return c;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.m_Name = name ?? "";
			c.m_Channels = Math.Max(1, channels);
			c.m_Frequency = Math.Max(1, frequency);
			c.m_Length = (float)lengthSamples / c.m_Frequency;
			return c;
		}

		public float length
		{
			get { return m_Length; }
		}
	}

	/// <summary>
	/// Plays clips silently: isPlaying stays true for the clip's length (real time, scaled by pitch)
	/// or until stopped; looping sources play until stopped.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;

		private float m_Volume = 1f;

		private float m_Pitch = 1f;

		private bool m_Loop;

		private bool m_Mute;

		private bool m_PlayOnAwake = true;

		private float m_MaxDistance = 500f;

		[NonSerialized]
		private bool m_Playing;

		[NonSerialized]
		private bool m_Paused;

		[NonSerialized]
		private double m_StartRealtime;

		[NonSerialized]
		private float m_PausedAt;

		/// <summary>Number of Play/PlayOneShot calls, for tests.</summary>
		[NonSerialized]
		internal int m_PlayCount;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}

		private float Elapsed
		{
			get
			{
				if (m_Paused)
				{
					return m_PausedAt;
				}
				return (float)(Time.s_Realtime - m_StartRealtime) * Mathf.Abs(m_Pitch);
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused)
				{
					return false;
				}
				if (m_Loop)
				{
					return true;
				}
				float len = m_Clip != null ? m_Clip.length : 0f;
				if (Elapsed < len)
				{
					return true;
				}
				m_Playing = false;
				return false;
			}
		}

		public void Play()
		{
			m_Playing = m_Clip != null;
			m_Paused = false;
			m_StartRealtime = Time.s_Realtime;
			m_PlayCount++;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			m_PlayCount++;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		internal override void OnEngineActivation(bool active)
		{
			if (active)
			{
				if (m_PlayOnAwake && m_Enabled && m_Clip != null)
				{
					Play();
				}
			}
			else
			{
				Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		private static bool s_Pause;

		internal static void Reset()
		{
			s_Volume = 1f;
			s_Pause = false;
		}
	}
}
