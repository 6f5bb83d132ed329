// Stand-in for the Unity engine's yield instructions (not the real engine): what a coroutine can yield; the frame loop interprets them.
namespace UnityEngine
{
	/// <summary>Base of the objects a coroutine yields to wait.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine once this many seconds of game (scaled) time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	/// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Resumes the coroutine after the next fixed (physics) step.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal CoroutineScheduler.Routine m_Routine;

		internal Coroutine()
		{
		}
	}
}
