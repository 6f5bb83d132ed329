using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// A node of a block's road: its world position (cached when the block is placed), the road
	/// width there, and whether it begins or ends the segment the player is on.
	/// </summary>
	public class SplinePoint : MonoBehaviour
	{
		public enum EState
		{
			NONE,
			BEGIN_CURRENT,
			END_CURRENT,
		}

		public float m_width = 6.0f;

		public Vector3 m_position { get; private set; }

		public EState m_state { get; private set; }

		void Awake()
		{
			m_position = transform.position;
		}

		public void AdjustPosition()
		{
			m_position = transform.position;
		}

		public void ResetState()
		{
			m_state = EState.NONE;
		}

		public void SetAsBeginCurrent()
		{
			m_state = EState.BEGIN_CURRENT;
		}

		public void SetAsEndCurrent()
		{
			m_state = EState.END_CURRENT;
		}
	}
}
