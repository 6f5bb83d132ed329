using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// Marks where an obstacle of the named mapping is placed on a block. A random-lane mark moves
	/// its obstacle sideways by a lane drawn from the block's lane list; an invincible mark is used
	/// only while the invincible effect is on.
	/// </summary>
	public class ObstacleMarkPos : MonoBehaviour
	{
		public string m_obstacleName;
		public bool m_randomLane = false;
		public float m_laneWidth = 2.0f;
		public bool m_forInvincibleEffect = false;

		/// <summary>
		/// The mark's world position, taken when its block is placed.
		/// </summary>
		public Vector3 m_position { get; private set; }

		public void AdjustPosition()
		{
			m_position = transform.position;
		}
	}
}
