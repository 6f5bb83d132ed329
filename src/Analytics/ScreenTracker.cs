using UnityEngine;
using GameAnalyticsSDK.Events;

namespace Fenrivel.Analytics
{
	/// <summary>
	/// The on attach Object to track screen visits.
	/// </summary>
	public class ScreenTracker : MonoBehaviour
	{
		/// <summary>
		/// Null until the first event, so the first screen is always reported.
		/// </summary>
		private int? _lastLevelIndex;

		void Awake()
        {
            SendEvent();
        }

        /// <summary>
        /// Sends the GameAnalytics event for the current screen.
        /// If the current scene has the same index as the last scene,
        ///  we won't count this as a separate visit.
        /// </summary>
        void SendEvent()
        {            
            // Application.loadedLevel is the build index; reloading the same scene index sends no
            // new event.
            if (_lastLevelIndex == null || _lastLevelIndex.Value != Application.loadedLevel)
			{
                _lastLevelIndex = Application.loadedLevel;
				// The event uses the scene name, while duplicate detection uses the index.
				GA_Design.NewEvent("ScreenVisits:" + Application.loadedLevelName);
			}
        }

        void OnLevelWasLoaded(int level)
        {
            SendEvent();
        }
	}
}
