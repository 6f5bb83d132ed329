using Fenrivel.BikePlayer;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// The road's ground collider, which the stand-in engine lacks: keeps a rider's body from
	/// sinking under the road spline, as the block's ground would.
	/// </summary>
	public class RoadGround : MonoBehaviour
	{
		void Update()
		{
			Rigidbody body = GetComponent<Rigidbody>();
			float ground = GetComponent<BasePlayer>().m_currentSplinePosition.y;
			if (body.position.y < ground)
			{
				transform.position = new Vector3(body.position.x, ground, body.position.z);
				body.velocity = new Vector3(body.velocity.x, Mathf.Max(0f, body.velocity.y), body.velocity.z);
			}
		}
	}
}
