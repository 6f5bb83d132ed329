/*
 * Shows the player's hearts as a row of lights and a label, reading the local player profile every
 * frame. Update refills hearts once the timer reaches zero below the maximum, redraws the lights
 * only when the count changes, and picks one of two localized label formats. The plus button
 * forwards to m_onOpenHeartShop, which the main menu subscribes to.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuHeartBar : MonoBehaviour
    {

        #region variable

        private PlayerProfile   _playerProfile;
        [SerializeField] private UILabel         _nextHeartTimeLeft;
        [SerializeField] private GameObject      _nextHeartInfoGameObject;
        [SerializeField] private ButtonCallBack  _plusButton;

        [SerializeField] public System.Action    m_onOpenHeartShop;

        [SerializeField] private UISprite[]      _countLightList;

        /// <summary>
        /// -1 never matches a real count, so the first Update always paints the lights.
        /// </summary>
        private int _prevCountHeart = -1;

        #endregion

        private void Start()
        {
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _plusButton.m_OnClick += OnPlusClick;
            
        }
        
        private void Update()
        {
            // Read before any refill, so this frame's label uses the value from before the refill.
            System.TimeSpan timeSpan = _playerProfile.m_timeLeftTillNextHeart;
            if (!_playerProfile.IsHeartAtMax() && timeSpan.TotalSeconds <= 0)
            {
                //回复推进剂
                _playerProfile.RefillHearts();
            }

            if (_prevCountHeart != _playerProfile.m_heartCount)
            {
                _prevCountHeart = _playerProfile.m_heartCount;
                // Exactly five lights are painted, so _countLightList needs at least five entries.
                // Example: a count of 3 turns indices 0 to 2 on and 3 to 4 off.
                for (int i = 0; i < 5; i++)
                {
                    if (i < _playerProfile.m_heartCount)
                    {
                        _countLightList[i].spriteName = "light_on";
                    }
                    else
                    {
                        _countLightList[i].spriteName = "light_off";
                    }
                }
            }

            


            if (_playerProfile.IsHeartAtMax())
            {
                _nextHeartTimeLeft.text = 
                    string.Format(GameLocalizationManager.GetTranslateText("ProteinBarAmount"), _playerProfile.m_heartCount);
            }
            else
            {
                // Uses the Minutes and Seconds components of the TimeSpan (each 0 to 59), not its
                // totals.
                _nextHeartTimeLeft.text = 
                    string.Format(GameLocalizationManager.GetTranslateText("NextProteinBarTime"),
                                     timeSpan.Minutes,
                                     timeSpan.Seconds);
            }
            
        }

        private void OnPlusClick()
        {
            // Invoked directly; the main menu assigns it in its Start.
            m_onOpenHeartShop();
        }
    }
}
