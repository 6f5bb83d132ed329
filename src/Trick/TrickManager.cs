using System.Collections.Generic;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.Factory;
using Fenrivel.HUD;

namespace Fenrivel.Trick
{
    /// <summary>
    /// The rider's trick state: a trick event runs from BEGIN_TRICK_EVENT to END_TRICK_EVENT, and
    /// a trick the profile has unlocked plays through PLAY_TRICK at the game's trick time scale.
    /// </summary>
    public class TrickManager
    {
        private GameManager _gameManager;
        private Player _player;
        private PlayerAnimation _playerAnimation;
        private EventMonoBehavior _eventMonoBehavior;
        private bool _isDuringTrick;

        public TrickManager(GameManager gameManager, Player player, PlayerAnimation playerAnimation, EventMonoBehavior eventMonoBehavior)
        {
            _gameManager = gameManager;
            _player = player;
            _playerAnimation = playerAnimation;
            _eventMonoBehavior = eventMonoBehavior;
        }

        public void OnBeginTrickEvent()
        {
            _isDuringTrick = true;
        }

        /// <summary>
        /// An opened trick input (gesture or trick buttons) also puts the rider in a trick.
        /// </summary>
        public void OnTrickInputActivated()
        {
            _isDuringTrick = true;
        }

        public void OnEndTrickEvent()
        {
            _isDuringTrick = false;
        }

        public bool IsDuringTrick()
        {
            return _isDuringTrick;
        }

        /// <summary>
        /// Landing before the trick event ended tries to end it (the rider gets gravity and energy
        /// drain back).
        /// </summary>
        public void OnPlayerLand()
        {
            if (_isDuringTrick)
            {
                _eventMonoBehavior.SendEvent(EMTBEventType.TRICK_EVENT_TRY_TO_END);
            }
        }

        public void Update()
        {
        }

        /// <summary>
        /// A trick plays when it has an unlocked pattern, the rider is alive and no trick animation
        /// is running.
        /// </summary>
        public void CanPlayTrick(ETrick trick, out bool canPlay)
        {
            GesturePattern pattern = ApplicationFactory.GetTrickDataManager().GetGesturePattern(trick);
            canPlay = pattern != null && !pattern.isLocked() && !_player.m_isDead && !_playerAnimation.IsPlayingTrickAnim();
        }

        public void GetNextAvailableTrick(out List<ETrick> availableTrick)
        {
            availableTrick = new List<ETrick>();
            var patterns = ApplicationFactory.GetTrickDataManager().GesturePatternEumerator();
            while (patterns.MoveNext())
            {
                bool canPlay;
                CanPlayTrick(patterns.Current.Key, out canPlay);
                if (canPlay)
                {
                    availableTrick.Add(patterns.Current.Key);
                }
            }
        }

        public void PlayTrick(ETrick trick)
        {
            bool canPlay;
            CanPlayTrick(trick, out canPlay);
            if (canPlay)
            {
                _eventMonoBehavior.SendEvent(EMTBEventType.PLAY_TRICK, (int)trick);
                _gameManager.OnPlayTrickAnimation();
            }
        }
    }
}
