using UnityEngine;
using Fenrivel.BikePlayer.BikeInAir;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The bike's orientation: heading and pitch from the road, and a lean into curves that grows
	/// with the sideways acceleration (lean = atan(a * leanMultiply / g), at most the maximum).
	/// </summary>
	public class BikeRotationState
	{
		public enum EBikeAirState
		{
			EGrounded,
			EInAir,
		}

		private const float CENTRIPETAL_EASE_RATE = 4.0f;
		private const float ROTATION_EASE_RATE = 10.0f;

		public float m_MaxLeanDegree { get; private set; }
		public float m_leanMultiply { get; private set; }
		public float m_centripetalAccelation { get; private set; }
		/// <summary>
		/// Roll about the forward axis; negative leans right.
		/// </summary>
		public float m_CurrentLeanDegree { get; private set; }
		public float m_currentRollRad { get { return m_CurrentLeanDegree * Mathf.Deg2Rad; } }
		/// <summary>
		/// Positive going downhill, negative climbing.
		/// </summary>
		public float m_roadPitchRad { get; private set; }
		public Quaternion m_rotation { get; set; }

		public BikeRotationState(float maxLeanDegree, float leanMultiply)
		{
			m_MaxLeanDegree = maxLeanDegree;
			m_leanMultiply = leanMultiply;
			m_rotation = Quaternion.identity;
		}

		/// <summary>
		/// finalSpeed includes the sideways steering, roadSpeed is the spline's own velocity.
		/// </summary>
		public void Update(Vector3 finalSpeed, Vector3 prevBikeSpeed, Vector3 roadSpeed, EBikeAirState airState,
			EBikeInAirState jumpingState, BikeTakeOffState takeOffState, RaycastHit groundHitInfo)
		{
			float dt = Time.deltaTime;
			if (dt <= 0.0f || finalSpeed.sqrMagnitude < 1e-6f)
			{
				return;
			}
			Vector3 flat = new Vector3(roadSpeed.x, 0.0f, roadSpeed.z);
			m_roadPitchRad = Mathf.Atan2(-roadSpeed.y, flat.magnitude);

			Vector3 right = Vector3.Cross(Vector3.up, finalSpeed).normalized;
			float sideAcceleration = prevBikeSpeed.sqrMagnitude > 0.0f ? Vector3.Dot(right, finalSpeed - prevBikeSpeed) / dt : 0.0f;
			m_centripetalAccelation = Mathf.Lerp(m_centripetalAccelation, sideAcceleration, Mathf.Min(1.0f, CENTRIPETAL_EASE_RATE * dt));

			Vector3 forward = finalSpeed;
			if (airState == EBikeAirState.EGrounded)
			{
				float lean = Mathf.Atan(m_centripetalAccelation * m_leanMultiply / -Physics.gravity.y) * Mathf.Rad2Deg;
				m_CurrentLeanDegree = -Mathf.Clamp(lean, -m_MaxLeanDegree, m_MaxLeanDegree);
				if (groundHitInfo.normal.sqrMagnitude > 0.0f)
				{
					forward = finalSpeed - Vector3.Dot(finalSpeed, groundHitInfo.normal) * groundHitInfo.normal;
				}
			}
			else
			{
				m_CurrentLeanDegree = Mathf.Lerp(m_CurrentLeanDegree, 0.0f, Mathf.Min(1.0f, ROTATION_EASE_RATE * dt));
				// A jump keeps the bike level; after a take-off the nose follows the road again
				// only once the bike drops back toward the ground.
				if (jumpingState == EBikeInAirState.JUMP || (takeOffState != null && !takeOffState.m_IsDropCloserToGround))
				{
					forward.y = 0.0f;
				}
			}
			Quaternion target = Quaternion.LookRotation(forward) * Quaternion.Euler(0.0f, 0.0f, m_CurrentLeanDegree);
			m_rotation = Quaternion.Slerp(m_rotation, target, Mathf.Min(1.0f, ROTATION_EASE_RATE * dt));
		}
	}
}
