using UnityEngine;
using Fenrivel.BikePlayer;

namespace Fenrivel.Events.Trigger
{
    /// <summary>
    /// A sharp turn: at START the rider leaves the spline and rides straight on, asked to steer
    /// into the turn; reaching END (past the turn) puts it back on the spline. Without steering
    /// the rider runs off the road. Protected riders stay on the spline throughout.
    /// </summary>
    public class InputTurnSplineDisabledEvent : TriggerEventBehaviour
    {
        public enum ETurnType
        {
            INVALID,
            LEFT,
            RIGHT,
        }

        public ETurnType m_turnType = ETurnType.LEFT;
        public EEventTrigger m_eventTrigger = EEventTrigger.START;

        void OnTriggerEnter(Collider other)
        {
            Player rider = GetRider(other);
            if (_isTriggered || rider == null)
            {
                return;
            }
            _isTriggered = true;
            if (m_eventTrigger == EEventTrigger.START)
            {
                EMTBEvent.SendEvent(m_turnType == ETurnType.RIGHT ? EMTBEventType.REQUEST_INPUT_TURN_RIGHT : EMTBEventType.REQUEST_INPUT_TURN_LEFT);
                rider.EnableSplineFollowingMode(false, m_turnType);
            }
            else
            {
                EMTBEvent.SendEvent(EMTBEventType.END_REQUEST_INPUT);
                EMTBEvent.SendEvent(EMTBEventType.BIKE_TURNING_EVENT_SUCCESS);
                rider.EnableSplineFollowingMode(true, ETurnType.INVALID);
            }
        }
    }
}
