using UnityEngine;
using Fenrivel.BikePlayer;

namespace Fenrivel.Events.Trigger
{
    /// <summary>
    /// A tutorial section: START opens its checkpoint (a fall retries from there) and, for a
    /// teaching step, shows that control and pauses until the rider uses it; END closes the
    /// checkpoint, and the END of ECPN_FINISH completes the tutorial.
    /// </summary>
    public class TriggerCheckPointEvent : TriggerEventBehaviour
    {
        public enum ECheckPointName
        {
            ECPN_TURNING,
            ECPN_JUMPING,
            ECPN_DUCKING,
            ECPN_TRICK,
            ECPN_FINISH,
        }

        public ECheckPointName m_checkPointName;
        public EEventTrigger m_eventTrigger = EEventTrigger.START;
        public ETutorialSteps m_tutorialStep = ETutorialSteps.INVALID;

        private Player _waitingRider;

        void OnTriggerEnter(Collider other)
        {
            Player rider = GetRider(other);
            if (_isTriggered || rider == null)
            {
                return;
            }
            _isTriggered = true;
            if (m_eventTrigger == EEventTrigger.END)
            {
                EMTBEvent.SendEvent(EMTBEventType.CHECK_POINT_END);
                if (m_checkPointName == ECheckPointName.ECPN_FINISH)
                {
                    EMTBEvent.SendEvent(EMTBEventType.TURTORIAL_SUCCESSFUL);
                }
                return;
            }
            EMTBEvent.SendEvent(EMTBEventType.CHECK_POINT_START, (int)m_checkPointName);
            if (m_tutorialStep != ETutorialSteps.INVALID)
            {
                EMTBEvent.SendEvent(m_tutorialStep == ETutorialSteps.START_TEACH_TURNING ? EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_THUMB :
                    m_tutorialStep == ETutorialSteps.START_TEACH_JUMPING ? EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP : EMTBEventType.TUTORIAL_PHONE_HUD_INPUT_SHOW_DUCK);
                EMTBEvent.SendEvent(EMTBEventType.TUTORIAL_PAUSE);
                _waitingRider = rider;
            }
        }

        /// <summary>
        /// Runs while the game is paused (time scale 0) until the taught control is used.
        /// </summary>
        void Update()
        {
            if (_waitingRider == null)
            {
                return;
            }
            // The on-screen thumbstick does not steer while the game is paused, so its direction counts.
            PlayerInput.PlayerInputManager input = _waitingRider.GetComponent<PlayerInput.PlayerInputManager>();
            bool used = m_tutorialStep == ETutorialSteps.START_TEACH_TURNING ? _waitingRider.m_isMovingOffset ||
                (input != null && input.m_thumbstickHUD != null && input.m_thumbstickHUD.m_moveDirection != EOffSetX.NONE) :
                m_tutorialStep == ETutorialSteps.START_TEACH_JUMPING ? !_waitingRider.m_CanJump : _waitingRider.m_IsBending;
            if (used)
            {
                _waitingRider = null;
                EMTBEvent.SendEvent(EMTBEventType.TUTORIAL_RESUME);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _waitingRider = null;
        }
    }
}
