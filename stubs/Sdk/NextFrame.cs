// Part of the SDK stand-ins (not a real SDK): holds the stand-in services' answers for the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
	/// <summary>
	/// Runs an answer on the next frame, as a service answers after a round trip.
	/// </summary>
	internal static class NextFrame
	{
		private static Pump _pump;

		internal static void Run(Action action)
		{
			if (_pump == null)
			{
				GameObject go = new GameObject("SDK stand-ins");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_pump = go.AddComponent<Pump>();
			}
			_pump.m_pending.Add(action);
		}

		/// <summary>
		/// Runs the answers held since its last Update.
		/// </summary>
		private sealed class Pump : MonoBehaviour
		{
			public readonly List<Action> m_pending = new List<Action>();

			private void Update()
			{
				List<Action> due = new List<Action>(m_pending);
				m_pending.Clear();
				foreach (Action action in due)
				{
					action();
				}
			}
		}
	}
}
