using System.Collections.Generic;
using Fenrivel.BikePlayer;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// What the stand-in engine's missing physics would do for a rider: the road's ground keeps
	/// the body from sinking under the road spline, and a trigger collider whose box meets the
	/// rider's collider gets OnTriggerEnter with it once per approach. With <see cref="m_collisions"/>
	/// a solid collider on the level's ground or obstacle layers coming within the rider's collider
	/// radius of its centre (lower while ducking; unless the rider is on the protected layer) sends the rider OnCollisionEnter once
	/// per approach, its contact on the collider's box facing where the rider came from, and
	/// OnCollisionExit when it leaves.
	/// </summary>
	public class RoadGround : MonoBehaviour
	{
		/// <summary>Whether riders meet solid colliders (the host's --collisions).</summary>
		public static bool m_collisions;

		private readonly HashSet<Collider> _touching = new HashSet<Collider>();

		private readonly Dictionary<Collider, Collision> _colliding = new Dictionary<Collider, Collision>();

		private Vector3 _last;

		void Update()
		{
			Rigidbody body = GetComponent<Rigidbody>();
			BasePlayer player = GetComponent<BasePlayer>();
			float ground = player.m_currentSplinePosition.y;
			if (body.position.y < ground)
			{
				transform.position = new Vector3(body.position.x, ground, body.position.z);
				body.velocity = new Vector3(body.velocity.x, Mathf.Max(0f, body.velocity.y), body.velocity.z);
			}
			Bounds rider = player.m_PlayerCollider.bounds;
			foreach (Collider c in FindObjectsOfType<Collider>())
			{
				bool near = c.isTrigger && c.attachedRigidbody != body && c.bounds.Intersects(rider);
				if (near && _touching.Add(c))
				{
					c.SendMessage("OnTriggerEnter", player.m_PlayerCollider, SendMessageOptions.DontRequireReceiver);
				}
				else if (!near)
				{
					_touching.Remove(c);
				}
				if (m_collisions)
				{
					Collide(c, body, player);
				}
			}
			_last = transform.position;
		}

		private void Collide(Collider c, Rigidbody body, BasePlayer player)
		{
			Bounds b = c.bounds;
			Vector3 position = player.m_PlayerCollider.bounds.center;
			bool solid = !c.isTrigger && c.enabled && c.attachedRigidbody != body && player.m_levelInfo != null &&
				((1 << c.gameObject.layer) & (player.m_levelInfo.m_obstacleMask | player.m_levelInfo.m_groundMask)) != 0 &&
				player.m_PlayerCollider.gameObject.layer != LayerMask.NameToLayer("InvinciblePlayer");
			Collision hit;
			if (solid && (Vector3.Max(b.min, Vector3.Min(b.max, position)) - position).sqrMagnitude < player.m_PlayerCollider.radius * player.m_PlayerCollider.radius)
			{
				if (!_colliding.ContainsKey(c))
				{
					Vector3 point = Vector3.Max(b.min, Vector3.Min(b.max, _last));
					_colliding[c] = hit = new Collision { collider = c, contacts = new[] { new ContactPoint { point = point, normal = (_last - point).normalized } } };
					SendMessage("OnCollisionEnter", hit, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (_colliding.Remove(c, out hit))
			{
				SendMessage("OnCollisionExit", hit, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
