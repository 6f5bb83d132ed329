// Stand-in for the Unity engine's Rigidbody (not the real engine): moves its transform by its velocity (and gravity) each fixed step; no collisions.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	/// <summary>
	/// This stub lacks Unity's combined members FreezePosition, FreezeRotation and FreezeAll, so
	/// callers must OR the single flags together.
	/// </summary>
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64
	}

	/// <summary>
	/// A body integrated each fixed step: forces become velocity, gravity applies when useGravity
	/// and not kinematic, drag damps, and the transform moves. Nothing collides.
	/// </summary>
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;

		private Vector3 m_AngularVelocity;

		private float m_Mass = 1f;

		private float m_Drag;

		private float m_AngularDrag = 0.05f;

		private bool m_UseGravity = true;

		private bool m_IsKinematic;

		private RigidbodyConstraints m_Constraints;

		private Vector3 m_CenterOfMass;

		private float m_MaxAngularVelocity = 7f;

		[NonSerialized]
		private Vector3 m_Force;

		[NonSerialized]
		private Vector3 m_Torque;

		[NonSerialized]
		private bool m_HasMovePosition;

		[NonSerialized]
		private Vector3 m_MovePosition;

		[NonSerialized]
		private bool m_HasMoveRotation;

		[NonSerialized]
		private Quaternion m_MoveRotation;

		/// <summary>
		/// Nothing in this stub sets this to true, so bodies never fall asleep. Unity, by contrast,
		/// puts bodies that stay below its sleep threshold to sleep.
		/// </summary>
		[NonSerialized]
		private bool m_Sleeping;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set
			{
				m_Velocity = value;
				m_Sleeping = false;
			}
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set
			{
				m_AngularVelocity = value;
				m_Sleeping = false;
			}
		}

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		public Vector3 centerOfMass
		{
			get { return m_CenterOfMass; }
			set { m_CenterOfMass = value; }
		}

		public Vector3 worldCenterOfMass
		{
			get { return transform.TransformPoint(m_CenterOfMass); }
		}

		/// <summary>World position of the body (its transform's).</summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		// ---- forces -----------------------------------------------------------------------

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic)
			{
				return;
			}
			m_Sleeping = false;
			switch (mode)
			{
				case ForceMode.Force:
					m_Force += force / m_Mass;
					break;
				case ForceMode.Acceleration:
					m_Force += force;
					break;
				case ForceMode.Impulse:
					m_Velocity += force / m_Mass;
					break;
				case ForceMode.VelocityChange:
					m_Velocity += force;
					break;
			}
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (m_IsKinematic)
			{
				return;
			}
			m_Sleeping = false;
			// In Force and Impulse modes this stub divides torque by mass, while Unity scales
			// angular change by the body's inertia tensor. AddForceAtPosition and
			// AddRelativeTorque inherit this.
			switch (mode)
			{
				case ForceMode.Force:
					m_Torque += torque / m_Mass;
					break;
				case ForceMode.Acceleration:
					m_Torque += torque;
					break;
				case ForceMode.Impulse:
					m_AngularVelocity += torque / m_Mass;
					break;
				case ForceMode.VelocityChange:
					m_AngularVelocity += torque;
					break;
			}
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			AddTorque(transform.TransformDirection(torque), mode);
		}

		/// <summary>The force, plus the torque it makes about the centre of mass.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			Vector3 arm = position - worldCenterOfMass;
			AddTorque(Vector3.Cross(arm, force), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
		}

		/// <summary>A push away from the explosion, fading linearly to zero at the radius (0: no fading).</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 center = worldCenterOfMass;
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 dir = center - from;
			float dist = (center - explosionPosition).magnitude;
			if (explosionRadius > 0f && dist > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 n = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
			AddForce(n * (explosionForce * falloff), mode);
		}

		public void MovePosition(Vector3 position)
		{
			m_HasMovePosition = true;
			m_MovePosition = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			m_HasMoveRotation = true;
			m_MoveRotation = rot;
		}

		// ---- integration ------------------------------------------------------------------

		/// <summary>One fixed step of motion (called by the frame loop for bodies on active objects).</summary>
		internal void Integrate(float dt)
		{
			Transform t = transform;
			if (m_HasMovePosition)
			{
				m_HasMovePosition = false;
				t.position = m_MovePosition;
			}
			if (m_HasMoveRotation)
			{
				m_HasMoveRotation = false;
				t.rotation = m_MoveRotation;
			}
			if (m_IsKinematic || m_Sleeping)
			{
				m_Force = Vector3.zero;
				m_Torque = Vector3.zero;
				return;
			}
			Vector3 accel = m_Force;
			if (m_UseGravity)
			{
				accel += Physics.gravity;
			}
			m_Velocity += accel * dt;
			m_Velocity *= Mathf.Clamp01(1f - m_Drag * dt);
			m_AngularVelocity += m_Torque * dt;
			m_AngularVelocity *= Mathf.Clamp01(1f - m_AngularDrag * dt);
			if (m_AngularVelocity.magnitude > m_MaxAngularVelocity)
			{
				m_AngularVelocity = m_AngularVelocity.normalized * m_MaxAngularVelocity;
			}
			m_Force = Vector3.zero;
			m_Torque = Vector3.zero;
			ApplyConstraints();
			t.position = t.position + m_Velocity * dt;
			float w = m_AngularVelocity.magnitude;
			if (w > 1e-9f)
			{
				Quaternion step = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w);
				t.rotation = step * t.rotation;
			}
		}

		private void ApplyConstraints()
		{
			if (m_Constraints == RigidbodyConstraints.None)
			{
				return;
			}
			Vector3 v = m_Velocity;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
			{
				v.x = 0f;
			}
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
			{
				v.y = 0f;
			}
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0)
			{
				v.z = 0f;
			}
			m_Velocity = v;
			Vector3 w = m_AngularVelocity;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0)
			{
				w.x = 0f;
			}
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0)
			{
				w.y = 0f;
			}
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
			{
				w.z = 0f;
			}
			m_AngularVelocity = w;
		}
	}
}
