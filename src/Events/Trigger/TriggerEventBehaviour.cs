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
        /// The rider a collider belongs to, or null: a ghost rider sets off no event.
        /// </summary>
        protected static Player GetRider(Collider other)
        {
            Rigidbody body = other.attachedRigidbody;
            return body != null ? body.GetComponent(typeof(Player)) as Player : null;
        }
    }
}
