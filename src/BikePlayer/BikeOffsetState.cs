using UnityEngine;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The rider's sideways place on the road: the offset from the spline within half the road
	/// width, eased toward the steering speed, or driven to a target lane by a side-step.
	/// </summary>
	public class BikeOffsetState
	{
		private const float OFFSET_SPEED_EASE_RATE = 10.0f;

		private int _sideStepDirection;
		private float _sideStepSpeed;
		private float _sideStepTarget;

		public float m_OffsetX { get; set; }
		public float m_MaxOffSetX { get; private set; }
		public float m_TargetOffSetSpeed { get; set; }
		public float m_currentOffsetSpeed { get; private set; }
		public bool m_isAtEdge { get; private set; }
		public bool m_isSideStepping { get { return _sideStepDirection != 0; } }

		public float m_OffsetXRatio
		{
			get { return m_MaxOffSetX > 0.0f ? m_OffsetX / m_MaxOffSetX : 0.0f; }
		}

		/// <summary>
		/// sideStepDirection is the sign of a side-step still to finish (0: none).
		/// </summary>
		public void Reset(float offsetX = 0.0f, float offsetSpeed = 0.0f, int sideStepDirection = 0)
		{
			m_OffsetX = offsetX;
			m_currentOffsetSpeed = offsetSpeed;
			m_TargetOffSetSpeed = 0.0f;
			m_isAtEdge = false;
			_sideStepDirection = sideStepDirection;
			_sideStepTarget = offsetX;
		}

		public void SideStepping(float sideStepSpeed, float targetOffset)
		{
			_sideStepSpeed = sideStepSpeed;
			_sideStepTarget = targetOffset;
			_sideStepDirection = (int)Mathf.Sign(targetOffset - m_OffsetX);
		}

		/// <summary>
		/// Runs once per physics step with the road width at the rider. Off the spline the rider
		/// rides straight on and only steering moves it; the offset is then not held to the road.
		/// </summary>
		public void Update(bool splineFollowing, float roadWidth, float roadSpeed, bool isTurningRight, bool isTurningLeft)
		{
			m_MaxOffSetX = 0.5f * roadWidth;
			float dt = Time.deltaTime;
			if (m_isSideStepping)
			{
				m_currentOffsetSpeed = _sideStepSpeed;
				m_OffsetX += _sideStepSpeed * dt;
				if ((_sideStepTarget - m_OffsetX) * _sideStepDirection <= 0.0f)
				{
					m_OffsetX = _sideStepTarget;
					m_currentOffsetSpeed = 0.0f;
					_sideStepDirection = 0;
				}
			}
			else
			{
				m_currentOffsetSpeed = Mathf.Lerp(m_currentOffsetSpeed, m_TargetOffSetSpeed, Mathf.Min(1.0f, OFFSET_SPEED_EASE_RATE * dt));
				m_OffsetX += m_currentOffsetSpeed * dt;
			}

			m_isAtEdge = Mathf.Abs(m_OffsetX) >= m_MaxOffSetX && m_OffsetX * m_currentOffsetSpeed > 0.0f;
			if (splineFollowing)
			{
				m_OffsetX = Mathf.Clamp(m_OffsetX, -m_MaxOffSetX, m_MaxOffSetX);
			}
		}
	}
}
