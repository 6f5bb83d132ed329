using Fenrivel.Events;
using Fenrivel.Events.Trigger;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// Stand-in for the elephant ground's block art, which starts the elephants as the rider rides
	/// onto that ground and stops them as it rides off: a trigger over the road of the ground's
	/// first block sends ELEPHANT_START_SPAWN (<see cref="m_start"/>), one over the first block
	/// after it ELEPHANT_STOP_SPAWN. A ghost rider sets off neither.
	/// </summary>
	public class ElephantGroundTrigger : TriggerEventBehaviour
	{
		public bool m_start;

		void OnTriggerEnter(Collider other)
		{
			if (_isTriggered || GetRider(other) == null)
			{
				return;
			}
			_isTriggered = true;
			EMTBEvent.SendEvent(m_start ? EMTBEventType.ELEPHANT_START_SPAWN : EMTBEventType.ELEPHANT_STOP_SPAWN);
		}
	}
}
