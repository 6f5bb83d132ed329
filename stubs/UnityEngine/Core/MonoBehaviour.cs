// Stand-in for the Unity engine's MonoBehaviour (not the real engine): script base class; messages are found by reflection and run by the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Base class of game scripts. The frame loop (Engine.Step) calls Awake, OnEnable, Start,
	/// FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy when the class declares them
	/// (public or private), and runs the coroutines started here.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized]
		internal bool m_Awoken;

		[NonSerialized]
		internal bool m_Started;

		[NonSerialized]
		internal bool m_StartQueued;

		[NonSerialized]
		internal long m_Order;

		/// <summary>Starts a coroutine: runs it to its first yield now, then resumes it from the frame loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return CoroutineScheduler.Start(this, routine, null);
		}

		/// <summary>Logs a message (same as Debug.Log).</summary>
		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
