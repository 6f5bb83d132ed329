/*
 * Picks the nearest obstacle and the nearest trigger event ahead of the rider once per Update
 * call. It tests colliders in a sphere of diameter FOCUS_RANGE that reaches forward from the
 * rider. Reset clears all three focus fields.
 */
using UnityEngine;
using Fenrivel.Level;
using Fenrivel.Events.Trigger;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// What the rider looks at: the nearest obstacle and the nearest trigger event ahead, within
	/// FOCUS_RANGE. The trigger event focused before the current one is kept as the last focus.
	/// </summary>
	public class PlayerFocus
	{
		private const float FOCUS_RANGE = 20.0f;

		private Transform _transform;

		public ObstacleInfo m_focusAttackPosObstacle { get; private set; }
		public TriggerEventBehaviour m_focusTriggerEvent { get; private set; }
		public TriggerEventBehaviour m_lastFocusTriggerEvent { get; private set; }

		public PlayerFocus(Transform playerTransform)
		{
			_transform = playerTransform;
		}

		public void Reset()
		{
			m_focusAttackPosObstacle = null;
			m_focusTriggerEvent = null;
			m_lastFocusTriggerEvent = null;
		}

		public void Update()
		{
			Vector3 position = _transform.position;
			Vector3 forward = _transform.forward;
			ObstacleInfo obstacle = null;
			TriggerEventBehaviour triggerEvent = null;
			float obstacleDistance = float.MaxValue;
			float triggerDistance = float.MaxValue;
			// The sphere is centred 10 units ahead with a radius of 10, so it covers from the
			// rider's position up to 20 units ahead.
			foreach (Collider collider in Physics.OverlapSphere(position + 0.5f * FOCUS_RANGE * forward, 0.5f * FOCUS_RANGE))
			{
				// Distance is measured along the heading, not in a straight line: a collider 3
				// units to the side and 5 ahead counts as 5. Colliders level with or behind the
				// rider are skipped.
				float distance = Vector3.Dot(collider.transform.position - position, forward);
				if (distance <= 0.0f)
				{
					continue;
				}
				// Obstacles are found on the collider or any of its parents, while trigger events
				// must sit on the collider's own object. One collider can count as both.
				ObstacleInfo obstacleInfo = collider.GetComponentInParent(typeof(ObstacleInfo)) as ObstacleInfo;
				if (obstacleInfo != null && distance < obstacleDistance)
				{
					obstacle = obstacleInfo;
					obstacleDistance = distance;
				}
				TriggerEventBehaviour eventBehaviour = collider.GetComponent(typeof(TriggerEventBehaviour)) as TriggerEventBehaviour;
				if (eventBehaviour != null && distance < triggerDistance)
				{
					triggerEvent = eventBehaviour;
					triggerDistance = distance;
				}
			}
			m_focusAttackPosObstacle = obstacle;
			// The last focus changes only when the focus leaves a non-null event. For example,
			// going from A to nothing to B leaves A as the last focus.
			if (triggerEvent != m_focusTriggerEvent)
			{
				if (m_focusTriggerEvent != null)
				{
					m_lastFocusTriggerEvent = m_focusTriggerEvent;
				}
				m_focusTriggerEvent = triggerEvent;
			}
		}
	}
}
