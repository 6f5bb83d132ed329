using System.Collections.Generic;
using Fenrivel.BikePlayer;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// What the stand-in engine's missing physics would do for a rider: the road's ground keeps
	/// the body from sinking under the road spline, and a trigger collider coming within reach
	/// gets OnTriggerEnter with the rider's collider once per approach.
	/// </summary>
	public class RoadGround : MonoBehaviour
	{
		private const float REACH = 1.5f;

		private readonly HashSet<Collider> _touching = new HashSet<Collider>();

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
			foreach (Collider c in FindObjectsOfType<Collider>())
			{
				bool near = c.isTrigger && c.attachedRigidbody != body && (c.transform.position - transform.position).sqrMagnitude < REACH * REACH;
				if (near && _touching.Add(c))
				{
					c.SendMessage("OnTriggerEnter", player.m_PlayerCollider, SendMessageOptions.DontRequireReceiver);
				}
				else if (!near)
				{
					_touching.Remove(c);
				}
			}
		}
	}
}
