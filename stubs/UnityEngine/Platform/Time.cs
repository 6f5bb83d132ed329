// Stand-in for the Unity engine's Time (not the real engine): clocks advanced by the host's frame loop (Engine.Step), never by the wall clock.
namespace UnityEngine
{
	/// <summary>
	/// Frame clocks. All values come from Engine.Step's dt, so runs are repeatable. Inside
	/// FixedUpdate, deltaTime is fixedDeltaTime and time is fixedTime, like in Unity.
	/// </summary>
	public static class Time
	{
		internal static double s_Time;

		internal static double s_UnscaledTime;

		internal static double s_FixedTime;

		internal static double s_Realtime;

		internal static float s_DeltaTime;

		internal static float s_UnscaledDeltaTime;

		internal static int s_FrameCount;

		internal static bool s_InFixedStep;

		private static float s_TimeScale = 1f;

		private static float s_FixedDeltaTime = 0.02f;

		private static float s_MaximumDeltaTime = 1f / 3f;

		private static int s_CaptureFramerate;

		/// <summary>Scaled length of this frame in seconds (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
		}

		public static float maximumDeltaTime
		{
			get { return s_MaximumDeltaTime; }
			set { s_MaximumDeltaTime = value; }
		}

		/// <summary>Seconds since start-up, from the frame loop's clock (not the wall clock).</summary>
		public static float realtimeSinceStartup
		{
			get { return (float)s_Realtime; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_UnscaledTime = 0;
			s_FixedTime = 0;
			s_Realtime = 0;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_MaximumDeltaTime = 1f / 3f;
			s_CaptureFramerate = 0;
		}
	}
}
