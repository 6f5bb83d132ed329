// Stand-in for the Unity engine's Animator (not the real engine): parameters and the state set by Play/CrossFade are kept; there is no state machine.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		UnscaledTime = 2
	}

	public class Avatar : Object
	{
	}

	/// <summary>Information about an Animator layer's current state.</summary>
	public struct AnimatorStateInfo
	{
		internal int m_FullPath;

		internal int m_ShortName;

		internal float m_NormalizedTime;

		internal float m_Length;

		internal float m_Speed;

		internal bool m_Loop;

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == m_FullPath || h == m_ShortName;
		}

		public int nameHash
		{
			get { return m_FullPath; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	/// <summary>
	/// Keeps bool/int/float/trigger parameters and, per layer, the state last set by Play or
	/// CrossFade; that state's normalizedTime advances with time (1 second per loop). No
	/// transitions ever happen on their own.
	/// </summary>
	public class Animator : Behaviour
	{
		private struct LayerState
		{
			public int FullPath;

			public int ShortName;

			public float NormalizedTime;

			public float Weight;
		}

		private Dictionary<int, object> m_Params = new Dictionary<int, object>();

		private Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

		private float m_Speed = 1f;

		private AnimatorUpdateMode m_UpdateMode;

		private const float StateLength = 1f;

		/// <summary>A stable hash of the name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? ""));
		}

		// ---- parameters -------------------------------------------------------------------

		private T Get<T>(int id, T fallback)
		{
			object v;
			return m_Params.TryGetValue(id, out v) && v is T t ? t : fallback;
		}

		public void SetBool(int id, bool value)
		{
			m_Params[id] = value;
		}

		public void SetFloat(int id, float value)
		{
			m_Params[id] = value;
		}

		public void SetInteger(int id, int value)
		{
			m_Params[id] = value;
		}

		public int GetInteger(int id)
		{
			return Get(id, 0);
		}

		// ---- layers and states ------------------------------------------------------------

		private LayerState Layer(int layer)
		{
			LayerState s;
			if (!m_Layers.TryGetValue(layer, out s))
			{
				s = new LayerState();
				s.Weight = layer == 0 ? 1f : 0f;
			}
			return s;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			LayerState s = Layer(layerIndex);
			s.Weight = weight;
			m_Layers[layerIndex] = s;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState s = Layer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_FullPath = s.FullPath;
			info.m_ShortName = s.ShortName;
			info.m_NormalizedTime = s.NormalizedTime;
			info.m_Length = StateLength;
			info.m_Speed = 1f;
			info.m_Loop = true;
			return info;
		}

		/// <summary>Enters the state ("Layer.State" or "State") on that layer from its start.</summary>
		public void Play(string stateName, int layer)
		{
			LayerState s = Layer(layer);
			s.FullPath = StringToHash(stateName);
			s.ShortName = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
			s.NormalizedTime = 0f;
			m_Layers[layer] = s;
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		/// <summary>Advances the states by deltaTime seconds (the frame loop calls this with Time.deltaTime).</summary>
		public void Update(float deltaTime)
		{
			float step = deltaTime * m_Speed / StateLength;
			foreach (int key in new List<int>(m_Layers.Keys))
			{
				LayerState s = m_Layers[key];
				s.NormalizedTime += step;
				m_Layers[key] = s;
			}
		}

		internal void EngineTick()
		{
			float dt = m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			Update(dt);
		}
	}
}
