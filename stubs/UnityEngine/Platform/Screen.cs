// Stand-in for the Unity engine's Screen (not the real engine): a screen size the host sets (Engine.SetScreen), 1280x720 by default.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft = 3
	}

	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay at 1280x720 until the host changes them, whereas Unity's Screen
		/// reports the real window or display size.
		/// </summary>
		internal const int DefaultWidth = 1280;

		internal const int DefaultHeight = 720;

		internal const float DefaultDpi = 320f;

		internal static int s_Width = DefaultWidth;

		internal static int s_Height = DefaultHeight;

		internal static float s_Dpi = DefaultDpi;

		private static ScreenOrientation s_Orientation = ScreenOrientation.LandscapeLeft;

		private static int s_SleepTimeout = SleepTimeout.SystemSetting;

		private static bool s_FullScreen = true;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static bool autorotateToPortrait { get; set; }

		public static bool autorotateToPortraitUpsideDown { get; set; }

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static bool showCursor { get; set; } = true;

		internal static void Reset()
		{
			s_Width = DefaultWidth;
			s_Height = DefaultHeight;
			s_Dpi = DefaultDpi;
			s_Orientation = ScreenOrientation.LandscapeLeft;
			s_SleepTimeout = SleepTimeout.SystemSetting;
			s_FullScreen = true;
			autorotateToPortrait = false;
			autorotateToPortraitUpsideDown = false;
			autorotateToLandscapeLeft = true;
			autorotateToLandscapeRight = true;
			showCursor = true;
		}
	}
}
