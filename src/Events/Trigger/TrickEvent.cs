using UnityEngine;

namespace Fenrivel.Events.Trigger
{
    /// <summary>
    /// A trigger on a trick block: ENTER_TRICK_AREA locks the jump, START (the ramp's lip) begins
    /// the trick and asks for its input, END (the landing) tries to end it.
    /// </summary>
    public class TrickEvent : TriggerEventBehaviour
    {
        public EEventTrigger m_eventTrigger = EEventTrigger.START;

        void OnTriggerEnter(Collider other)
        {
            if (_isTriggered || GetRider(other) == null)
            {
                return;
            }
            _isTriggered = true;
            switch (m_eventTrigger)
            {
            case EEventTrigger.ENTER_TRICK_AREA:
                EMTBEvent.SendEvent(EMTBEventType.ENTER_TRICK_AREA);
                break;
            case EEventTrigger.START:
                EMTBEvent.SendEvent(EMTBEventType.BEGIN_TRICK_EVENT);
                EMTBEvent.SendEvent(EMTBEventType.REQUEST_INPUT_TRICK_START);
                break;
            case EEventTrigger.END:
                EMTBEvent.SendEvent(EMTBEventType.END_REQUEST_INPUT);
                EMTBEvent.SendEvent(EMTBEventType.TRICK_EVENT_TRY_TO_END);
                break;
            }
        }
    }
}
