/*
 * A static list, shared by every caller, holds the clients. Each SendEvent overload calls the
 * matching EventRecieved overload on each client in that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Events
{
    /// <summary>
    /// The game's event bus: an event sent here reaches every client added, the sender's own
    /// included, in the order they were added.
    /// </summary>
    public static class EMTBEvent
    {
        private static readonly List<IEventClient> _clients = new List<IEventClient>();

        public static void AddClient(IEventClient client)
        {
            // Adding the same client a second time is ignored, so one client never receives an
            // event twice.
            if (!_clients.Contains(client))
            {
                _clients.Add(client);
            }
        }

        public static void RemoveClient(IEventClient client)
        {
            // Removing a client that is not in the list does nothing.
            _clients.Remove(client);
        }

        public static void SendEvent(EMTBEventType eventType)
        {
            // Iterating a copy lets callbacks add or remove clients during a send without breaking
            // the loop. A client added now misses this event, and one removed now still gets it.
            foreach (IEventClient client in _clients.ToArray())
            {
                client.EventRecieved(eventType);
            }
        }

        public static void SendEvent(EMTBEventType eventType, int intValue)
        {
            foreach (IEventClient client in _clients.ToArray())
            {
                client.EventRecieved(eventType, intValue);
            }
        }

        public static void SendEvent(EMTBEventType eventType, int intValue, float floatValue)
        {
            foreach (IEventClient client in _clients.ToArray())
            {
                client.EventRecieved(eventType, intValue, floatValue);
            }
        }

        public static void SendEvent(EMTBEventType eventType, Vector3 vectorValue)
        {
            foreach (IEventClient client in _clients.ToArray())
            {
                client.EventRecieved(eventType, vectorValue);
            }
        }
    }
}
