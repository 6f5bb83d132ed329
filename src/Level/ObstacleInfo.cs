using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Events;

namespace Fenrivel.Level
{
	/// <summary>
	/// What riding into this obstacle does: hurt or kill (a hit on top or on the side counts only
	/// if not allowed), with which death animation and reason; a destroyable one is smashed by an
	/// invincible rider instead.
	/// </summary>
	public class ObstacleInfo : MonoBehaviour
	{
		public enum ECollideResult
		{
			ECR_HURT,
			ECR_DIE,
		}

		public ECollideResult m_collideResult = ECollideResult.ECR_DIE;
		public EDeadAnimation m_DeadAnimationWhenCollide = EDeadAnimation.DIE_NORMAL;
		public EDieReason m_dieReason = EDieReason.OTHER;
		public bool m_allowStepOnTop = false;
		public bool m_allowCollideOnTheSide = false;
		public bool m_destroyable = false;
		public float m_sqrPlayAttackPosRange = 25.0f;

		/// <summary>
		/// Set on obstacles the placement manager put on a block, which go when the block is reset.
		/// </summary>
		public bool m_spawnedByObstaclePlacementManager { get; set; }

		public Vector3 m_position
		{
			get { return transform.position; }
		}

		/// <summary>
		/// The obstacle goes, scattering items where it stood.
		/// </summary>
		public void OnSmash()
		{
			EMTBEvent.SendEvent(EMTBEventType.GENERATE_ITEMS_ON_SMASHED, transform.position);
			gameObject.SetActive(false);
		}
	}
}
