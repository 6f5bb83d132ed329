/*
 * Gives a MonoBehaviour one EMTBEventClient on the static EMTBEvent bus. The Register methods file
 * typed callbacks with that client, the SendEvent methods pass events straight to the bus, and
 * OnDestroy takes the client off the bus again.
 */
using UnityEngine;
using Fenrivel.Events;

namespace Fenrivel
{
	/// <summary>
	/// Base of the behaviours that talk over the event bus (EMTBEvent). Its client, made by
	/// InitializeEventClient or the first registration, stays on the bus until the behaviour is
	/// destroyed.
	/// </summary>
	public class EventMonoBehavior : MonoBehaviour
	{
		/// <summary>
		/// Each delegate type matches one SendEvent overload, and the client matches callbacks by
		/// exact delegate type.
		/// </summary>
		public delegate void OnEventWithNoArgument();
		public delegate void OnEventWithIntArgument(int intValue);
		public delegate void OnEventWithIntFloatArgument(int intValue, float floatValue);
		public delegate void OnEventWithVector3Argument(Vector3 vectorValue);

		private EMTBEventClient _eventClient;

		public void InitializeEventClient()
		{
			if (_eventClient == null)
			{
				_eventClient = new EMTBEventClient();
				EMTBEvent.AddClient(_eventClient);
			}
		}

		#region Register
		/// <summary>
		/// Registering the same callback twice makes it run twice per event, and nothing here
		/// removes a single callback.
		/// </summary>
		public void RegisterCallBackForEvent(OnEventWithNoArgument callback, EMTBEventType eventType)
		{
			InitializeEventClient();
			_eventClient.Register(eventType, callback);
		}

		public void RegisterCallBackForIntEvent(OnEventWithIntArgument callback, EMTBEventType eventType)
		{
			InitializeEventClient();
			_eventClient.Register(eventType, callback);
		}

		public void RegisterCallBackForIntFloatEvent(OnEventWithIntFloatArgument callback, EMTBEventType eventType)
		{
			InitializeEventClient();
			_eventClient.Register(eventType, callback);
		}

		public void RegisterCallBackForVector3fEvent(OnEventWithVector3Argument callback, EMTBEventType eventType)
		{
			InitializeEventClient();
			_eventClient.Register(eventType, callback);
		}
		#endregion

		#region Send
		public void SendEvent(EMTBEventType eventType)
		{
			EMTBEvent.SendEvent(eventType);
		}

		public void SendEvent(EMTBEventType eventType, int intValue)
		{
			EMTBEvent.SendEvent(eventType, intValue);
		}

		public void SendEvent(EMTBEventType eventType, int intValue, float floatValue)
		{
			EMTBEvent.SendEvent(eventType, intValue, floatValue);
		}

		public void SendEvent(EMTBEventType eventType, Vector3 vectorValue)
		{
			EMTBEvent.SendEvent(eventType, vectorValue);
		}
		#endregion

		/// <summary>
		/// Clearing the field lets a later registration create and add a fresh client. An override
		/// must call this base method, or the client stays in the bus's static list and its
		/// callbacks keep running after the behaviour is gone.
		/// </summary>
		public virtual void OnDestroy()
		{
			if (_eventClient != null)
			{
				EMTBEvent.RemoveClient(_eventClient);
				_eventClient = null;
			}
		}
	}
}
