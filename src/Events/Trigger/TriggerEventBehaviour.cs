using UnityEngine;
using Fenrivel.BikePlayer;

namespace Fenrivel.Events.Trigger
{
	/// <summary>
	/// Base of the trigger volumes on blocks. A trigger fires once; Reset arms it again when its
	/// block is reused further down the road.
	/// </summary>
	public class TriggerEventBehaviour : MonoBehaviour
	{
		protected bool _isTriggered = false;

		public Vector3 m_position
		{
			get { return transform.position; }
		}

		public virtual void Reset()
		{
			_isTriggered = false;
		}

		/// <summary>
		/// The local rider a collider belongs to, or null: a ghost rider sets off no event.
		/// </summary>
		protected static BasePlayer GetRider(Collider other)
		{
			Rigidbody body = other.attachedRigidbody;
			BasePlayer rider = body != null ? body.GetComponent(typeof(BasePlayer)) as BasePlayer : null;
			return rider != null && rider.m_isAuthPlayer ? rider : null;
		}
	}
}
