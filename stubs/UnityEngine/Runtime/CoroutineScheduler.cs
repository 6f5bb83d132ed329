// Stand-in for the Unity engine's coroutine runner (not the real engine): advances IEnumerator coroutines from the frame loop according to what they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Something a coroutine can yield to wait until a condition holds (WWW, AsyncOperation).</summary>
	internal interface IYieldWait
	{
		bool KeepWaiting { get; }
	}

	/// <summary>
	/// Runs coroutines. A yielded null resumes next frame after Update; WaitForSeconds after that
	/// much scaled time; WaitForEndOfFrame after LateUpdate; WaitForFixedUpdate after the next
	/// fixed step; a nested IEnumerator runs inside the same coroutine; a Coroutine waits for its
	/// end; a WWW waits until it is done.
	/// </summary>
	internal static class CoroutineScheduler
	{
		internal enum WaitKind
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Fixed,
			Coroutine,
			Custom
		}

		internal sealed class Routine
		{
			public MonoBehaviour Owner;

			public IEnumerator Root;

			public string MethodName;

			public readonly List<IEnumerator> Stack = new List<IEnumerator>();

			public WaitKind Wait;

			public double ResumeAt;

			public int YieldFrame;

			public Routine WaitingOn;

			public IYieldWait Custom;

			public bool Done;

			/// <summary>Ended by running to its end (not stopped); coroutines waiting on it resume.</summary>
			public bool Finished;

			public List<Routine> Waiters;
		}

		private static readonly List<Routine> s_Running = new List<Routine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (owner == null || owner.m_GameObject == null)
			{
				Debug.LogError("Coroutine couldn't be started: the behaviour is destroyed");
				return null;
			}
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.m_GameObject.m_Name + "' is inactive!");
				return null;
			}
			Routine r = new Routine();
			r.Owner = owner;
			r.Root = routine;
			r.MethodName = methodName;
			r.Stack.Add(routine);
			Coroutine handle = new Coroutine();
			handle.m_Routine = r;
			s_Running.Add(r);
			Advance(r);
			if (r.Done)
			{
				s_Running.Remove(r);
			}
			return handle;
		}

		/// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
		private static void Advance(Routine r)
		{
			r.Wait = WaitKind.None;
			r.WaitingOn = null;
			r.Custom = null;
			for (int guard = 0; guard < 100000 && !r.Done; guard++)
			{
				IEnumerator top = r.Stack[r.Stack.Count - 1];
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, r.Owner);
					r.Done = true;
					break;
				}
				if (r.Done)
				{
					break;
				}
				if (!moved)
				{
					r.Stack.RemoveAt(r.Stack.Count - 1);
					if (r.Stack.Count == 0)
					{
						r.Done = true;
						r.Finished = true;
						ResumeWaiters(r);
						break;
					}
					continue;
				}
				if (MustWait(r, top.Current))
				{
					return;
				}
			}
		}

		private static bool MustWait(Routine r, object yielded)
		{
			r.YieldFrame = Time.s_FrameCount;
			if (yielded == null)
			{
				r.Wait = WaitKind.NextFrame;
				return true;
			}
			WaitForSeconds ws = yielded as WaitForSeconds;
			if (ws != null)
			{
				r.Wait = WaitKind.Seconds;
				r.ResumeAt = Time.s_Time + ws.m_Seconds;
				return true;
			}
			if (yielded is WaitForEndOfFrame)
			{
				r.Wait = WaitKind.EndOfFrame;
				return true;
			}
			if (yielded is WaitForFixedUpdate)
			{
				r.Wait = WaitKind.Fixed;
				return true;
			}
			Coroutine c = yielded as Coroutine;
			if (c != null)
			{
				if (c.m_Routine == null || c.m_Routine.Finished || c.m_Routine == r)
				{
					return false;
				}
				r.Wait = WaitKind.Coroutine;
				r.WaitingOn = c.m_Routine;
				if (c.m_Routine.Waiters == null)
				{
					c.m_Routine.Waiters = new List<Routine>();
				}
				c.m_Routine.Waiters.Add(r);
				return true;
			}
			IYieldWait custom = yielded as IYieldWait;
			if (custom != null)
			{
				r.Wait = WaitKind.Custom;
				r.Custom = custom;
				return true;
			}
			IEnumerator nested = yielded as IEnumerator;
			if (nested != null)
			{
				r.Stack.Add(nested);
				return false;
			}
			r.Wait = WaitKind.NextFrame;
			return true;
		}

		/// <summary>A coroutine that yielded this one continues as soon as it ends (same frame).</summary>
		private static void ResumeWaiters(Routine finished)
		{
			List<Routine> waiters = finished.Waiters;
			finished.Waiters = null;
			if (waiters == null)
			{
				return;
			}
			foreach (Routine w in waiters)
			{
				if (!w.Done && w.Wait == WaitKind.Coroutine && w.WaitingOn == finished && OwnerAlive(w))
				{
					Advance(w);
				}
			}
		}

		private static bool OwnerAlive(Routine r)
		{
			MonoBehaviour o = r.Owner;
			return !o.m_Destroyed && o.m_GameObject != null && !o.m_GameObject.m_Destroyed;
		}

		/// <summary>Resumes the coroutines waiting for null, seconds, another coroutine or a WWW (after Update).</summary>
		internal static void RunUpdatePhase()
		{
			Routine[] all = s_Running.ToArray();
			int frame = Time.s_FrameCount;
			foreach (Routine r in all)
			{
				if (r.Done)
				{
					continue;
				}
				if (!OwnerAlive(r))
				{
					r.Done = true;
					continue;
				}
				bool resume = false;
				switch (r.Wait)
				{
					case WaitKind.NextFrame:
						resume = frame > r.YieldFrame;
						break;
					case WaitKind.Seconds:
						resume = frame > r.YieldFrame && Time.s_Time >= r.ResumeAt;
						break;
					case WaitKind.Coroutine:
						resume = r.WaitingOn == null || r.WaitingOn.Finished;
						break;
					case WaitKind.Custom:
						resume = frame > r.YieldFrame && (r.Custom == null || !r.Custom.KeepWaiting);
						break;
				}
				if (resume)
				{
					Advance(r);
				}
			}
			Cleanup();
		}

		internal static void RunFixedPhase()
		{
			RunKind(WaitKind.Fixed);
		}

		internal static void RunEndOfFramePhase()
		{
			RunKind(WaitKind.EndOfFrame);
		}

		private static void RunKind(WaitKind kind)
		{
			Routine[] all = s_Running.ToArray();
			foreach (Routine r in all)
			{
				if (r.Done || r.Wait != kind)
				{
					continue;
				}
				if (!OwnerAlive(r))
				{
					r.Done = true;
					continue;
				}
				Advance(r);
			}
			Cleanup();
		}

		private static void Cleanup()
		{
			s_Running.RemoveAll(r => r.Done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Routine r in s_Running)
			{
				if (ReferenceEquals(r.Owner, owner))
				{
					r.Done = true;
				}
			}
		}

		/// <summary>Stops the coroutines of every script on the object (it was deactivated or destroyed).</summary>
		internal static void StopAllOn(GameObject go)
		{
			foreach (Routine r in s_Running)
			{
				if (ReferenceEquals(r.Owner.m_GameObject, go))
				{
					r.Done = true;
				}
			}
		}

		internal static void Reset()
		{
			foreach (Routine r in s_Running)
			{
				r.Done = true;
			}
			s_Running.Clear();
		}
	}
}
