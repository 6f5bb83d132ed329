/*
 * Lets an object receive game events. Each overload takes an EMTBEventType, alone or with a
 * string, int, int and float, Vector3 or float payload, so an implementer must define all six.
 */
using UnityEngine;

namespace Fenrivel.Events
{
    public interface IEventClient
    {
        void EventRecieved(EMTBEventType eventType);
        void EventRecieved(EMTBEventType eventType, string strValue);
        void EventRecieved(EMTBEventType eventType, int intValue);
        void EventRecieved(EMTBEventType eventType, int intValue, float floatValue);
        void EventRecieved(EMTBEventType eventType, Vector3 vectorValue);

        void EventRecieved(EMTBEventType eventType, float floatValue);
    }
}
