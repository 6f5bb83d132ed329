/*
 * Keeps a list of delegates per event type. Each EventRecieved overload passes Fire a caster for
 * its own delegate type, and Fire runs that type's list in registration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Events
{
    /// <summary>
    /// Holds one behaviour's callbacks by event type. A callback without argument runs for every
    /// event of its type; one with arguments runs when the event carries those arguments.
    /// </summary>
    public class EMTBEventClient : IEventClient
    {
        private readonly Dictionary<EMTBEventType, List<Delegate>> _callbacks = new Dictionary<EMTBEventType, List<Delegate>>();

        public void Register(EMTBEventType eventType, Delegate callback)
        {
            List<Delegate> list;
            // A type's list is made on its first registration, so a type that was never registered
            // has no entry.
            if (!_callbacks.TryGetValue(eventType, out list))
            {
                list = new List<Delegate>();
                _callbacks[eventType] = list;
            }
            list.Add(callback);
        }

        public void EventRecieved(EMTBEventType eventType)
        {
            Fire(eventType, null);
        }

        public void EventRecieved(EMTBEventType eventType, string strValue)
        {
            // No delegate type takes a string or a float, so for this send and the float send only
            // no-argument callbacks run.
            Fire(eventType, null);
        }

        public void EventRecieved(EMTBEventType eventType, int intValue)
        {
            // The as-cast gives null for any other delegate type, and ?. then skips it. An int
            // send of 5 to A (no argument), B (int) and C (Vector3) runs A(), then B(5), and
            // nothing for C.
            Fire(eventType, d => (d as EventMonoBehavior.OnEventWithIntArgument)?.Invoke(intValue));
        }

        public void EventRecieved(EMTBEventType eventType, int intValue, float floatValue)
        {
            Fire(eventType, d => (d as EventMonoBehavior.OnEventWithIntFloatArgument)?.Invoke(intValue, floatValue));
        }

        public void EventRecieved(EMTBEventType eventType, Vector3 vectorValue)
        {
            Fire(eventType, d => (d as EventMonoBehavior.OnEventWithVector3Argument)?.Invoke(vectorValue));
        }

        public void EventRecieved(EMTBEventType eventType, float floatValue)
        {
            Fire(eventType, null);
        }

        private void Fire(EMTBEventType eventType, Action<Delegate> withArguments)
        {
            List<Delegate> list;
            if (!_callbacks.TryGetValue(eventType, out list))
            {
                return;
            }
            // The copy lets a callback register more callbacks for this type without breaking the
            // loop, and those run from the next event on.
            foreach (Delegate d in list.ToArray())
            {
                EventMonoBehavior.OnEventWithNoArgument cb = d as EventMonoBehavior.OnEventWithNoArgument;
                if (cb != null)
                {
                    cb();
                }
                else if (withArguments != null)
                {
                    withArguments(d);
                }
            }
        }
    }
}
