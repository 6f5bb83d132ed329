// Stand-in for Unity Ads (UnityEngine.Advertisements; not the real service): no video is ever available unless a test turns the stand-in switch on.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>
	/// TEST-ONLY switch. Nothing in the stand-in, the game, its settings or config sets it; only a test's own code.
	/// </summary>
	public static class AdvertisementStandIn
	{
		/// <summary>
		/// When true, IsReady answers true and Show reports Finished. Default false: IsReady false, Show reports Failed.
		/// </summary>
		public static bool VideoAvailable { get; set; }
	}

	/// <summary>
	/// Supported and initialisable, but no video is ready; Show calls resultCallback before it returns
	/// (Failed when not ready, Finished only when AdvertisementStandIn.VideoAvailable is set). isShowing stays false.
	/// </summary>
	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized { get; private set; }

		public static bool isShowing
		{
			get { return false; }
		}

		public static void Initialize(string gameId, bool testMode = false)
		{
			isInitialized = true;
			Debug.Log("[Unity Ads stand-in] Initialize (no videos)");
		}

		public static bool IsReady(string placementId = null)
		{
			return AdvertisementStandIn.VideoAvailable;
		}

		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log("[Unity Ads stand-in] Show " + (placementId ?? "default") + " -> " + result);
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(result);
			}
		}
	}
}
