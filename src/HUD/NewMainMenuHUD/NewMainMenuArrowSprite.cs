/*
 * Keeps an arrow image button's sprite in step with the leaderboard tab chosen in LeaderboardTab,
 * using one sprite name for this week and one for last week.
 */
using Fenrivel.Online;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuArrowSprite : MonoBehaviour
    {
        /// <summary>
        /// Serialized but hidden in the inspector, so the sprite names are set without being shown
        /// there.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private string         				_thisWeekSpriteArrow;
        [HideInInspector]
        [SerializeField]
        private string         				_lastWeekSpriteArrow;
        [SerializeField]
        private UIImageButton       		_arrowImageButton;
        [SerializeField]
        private LeaderboardTab     			_tabs;


        private void Awake()
        {
            _tabs.me_onTabChange += OnLeaderboardChange;
        }


        private string GetSprite(ELeaderboardTimestamp timestamp)
        {
			if (timestamp == ELeaderboardTimestamp.THIS_WEEK)
			{
				return _thisWeekSpriteArrow;
			}
			else if (timestamp == ELeaderboardTimestamp.LAST_WEEK)
			{
				return _lastWeekSpriteArrow;
			}
			// Any timestamp other than these two gives null; OnLeaderboardChange passes only these
			// two.
			return null;
        }


        private void OnLeaderboardChange(bool currentSeason)
        {
			string spriteName = GetSprite(currentSeason ? ELeaderboardTimestamp.THIS_WEEK : ELeaderboardTimestamp.LAST_WEEK);
			// Sets every button state to the same name so the arrow looks the same when hovered or
			// disabled; the target sprite is also set directly so the change shows at once.
			_arrowImageButton.normalSprite = spriteName;
            _arrowImageButton.hoverSprite = spriteName;
            _arrowImageButton.disabledSprite = spriteName;
			_arrowImageButton.target.spriteName = spriteName;
        }
    }
}
