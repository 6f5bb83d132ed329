/*
 * Exposes retry limits: a maximum retry count, a maximum collision count and the length of a
 * collision time slot.
 */
using UnityEngine;

namespace Fenrivel.Config
{
	public interface IAWSRetryConfig
	{
		int m_maxCollisionth	{ get; }
		float m_collisionTimeSlot { get; }
		int m_maxRetry { get; }
	}
}
