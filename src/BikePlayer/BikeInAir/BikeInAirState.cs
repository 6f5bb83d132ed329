/*
 * Tracks whether the bike is grounded, jumping, taking off or on an obstacle. Update is called
 * once per step: it casts a ray along the bike's own down direction against the level's ground
 * mask. It combines that height with the ground contacts counted from collision enter and exit.
 * When the ray hits nothing, the height is measured above the road spline. SetLevelInfo must be
 * called first. Until then the ray is skipped and contacts are not counted.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer.BikeInAir
{
	/// <summary>
	/// Whether the bike is on the ground, on an obstacle top, jumping or flying off a take-off,
	/// from a ray down to the ground layers and the collisions the body reports. Where no ground
	/// is found below, the road spline stands for the ground.
	/// </summary>
	public class BikeInAirState
	{
		/// <summary>
		/// The ray starts this far above the bike and the same amount is subtracted from the hit
		/// distance. A ground surface slightly above the body then still gives a height, which may
		/// be negative.
		/// </summary>
		private const float RAY_START_HEIGHT = 1.0f;
		private const float MAX_GROUND_DISTANCE = 50.0f;
		/// <summary>
		/// At or below this height the bike counts as near the ground.
		/// </summary>
		private const float GROUNDED_HEIGHT = 0.1f;

		private Rigidbody _rigidBody;
		private BikeRotationState _rotationState;
		private BasePlayer _player;
		private ILevelInfo _levelInfo;
		private int _groundContacts;
		private int _obstacleContacts;

		public float m_heightFromGround { get; private set; }
		public RaycastHit m_groundHitInfo { get; private set; }
		public Collider m_lastSurfaceCollider { get; private set; }
		public bool m_IsGrounded { get; private set; }
		public bool m_IsJumping { get; private set; }
		/// <summary>
		/// The obstacle counter comes only from collisions, not from the ray.
		/// </summary>
		public bool m_IsOnObstacle { get { return _obstacleContacts > 0; } }
		public bool m_CanJump { get { return (m_IsGrounded || m_IsOnObstacle) && !m_IsJumping; } }
		public BikeRotationState.EBikeAirState m_bikeInAirState { get; private set; }
		public EBikeInAirState m_jumpingState { get; private set; }
		public BikeTakeOffState m_takeOffState { get; private set; }
		public BlockInfo.EBlockType m_currentBlockType { get; private set; }
		public EDifficultyScore m_currentBlockDifficultyScore { get; private set; }

		public BikeInAirState(Rigidbody rigidBody, BikeRotationState rotationState, BasePlayer player)
		{
			_rigidBody = rigidBody;
			_rotationState = rotationState;
			_player = player;
			m_takeOffState = new BikeTakeOffState();
			Reset();
		}

		public void SetLevelInfo(ILevelInfo levelInfo)
		{
			_levelInfo = levelInfo;
		}

		public void Reset()
		{
			m_IsJumping = false;
			m_jumpingState = EBikeInAirState.NONE;
			_groundContacts = 0;
			_obstacleContacts = 0;
			m_takeOffState.Reset();
		}

		/// <summary>
		/// Leaves the ground with the given upward speed.
		/// </summary>
		public void Jump(float verticalSpeed)
		{
			Vector3 velocity = _rigidBody.velocity;
			velocity.y = verticalSpeed;
			_rigidBody.velocity = velocity;
			m_IsJumping = true;
			m_IsGrounded = false;
			m_jumpingState = EBikeInAirState.JUMP;
			m_bikeInAirState = BikeRotationState.EBikeAirState.EInAir;
		}

		public void Update()
		{
			RaycastHit hit;
			// The rotation from BikeRotationState tilts the ray with the bike.
			Vector3 down = _rotationState.m_rotation * Vector3.down;
			if (_levelInfo != null && Physics.Raycast(_rigidBody.position - RAY_START_HEIGHT * down, down, out hit, MAX_GROUND_DISTANCE, (int)_levelInfo.m_groundMask))
			{
				m_heightFromGround = hit.distance - RAY_START_HEIGHT;
				m_groundHitInfo = hit;
				m_lastSurfaceCollider = hit.collider;
				ColliderInfo colliderInfo = hit.collider.GetComponent(typeof(ColliderInfo)) as ColliderInfo;
				if (colliderInfo != null)
				{
					// Without a ColliderInfo on the hit collider, the previous surface type is
					// kept.
					_player.m_currentSurface = colliderInfo.m_surfaceType;
				}
			}
			else
			{
				// Measured straight up from the spline point rather than along the tilted ray.
				m_heightFromGround = _rigidBody.position.y - _player.m_currentSplinePosition.y;
				// The default hit has a zero normal, which BikeRotationState checks before
				// projecting onto the ground.
				m_groundHitInfo = new RaycastHit();
			}

			bool nearGround = m_heightFromGround <= GROUNDED_HEIGHT || _groundContacts > 0;
			// A jump ends only once the bike is near the ground and no longer rising. The frames
			// right after Jump, still close to the ground, therefore do not cancel it.
			if (m_IsJumping && nearGround && _rigidBody.velocity.y <= 0.0f)
			{
				m_IsJumping = false;
			}
			m_IsGrounded = nearGround && !m_IsJumping;
			m_takeOffState.Update(m_heightFromGround, m_IsGrounded);
			if (m_IsGrounded)
			{
				// JUMP, set by Jump, or TAKE_OFF, set below, lasts until the bike is grounded
				// again.
				m_jumpingState = EBikeInAirState.NONE;
			}
			else if (m_jumpingState == EBikeInAirState.NONE && m_takeOffState.m_IsTakingOff)
			{
				m_jumpingState = EBikeInAirState.TAKE_OFF;
			}
			m_bikeInAirState = m_IsGrounded ? BikeRotationState.EBikeAirState.EGrounded : BikeRotationState.EBikeAirState.EInAir;

			// With no current block, the last block type and difficulty are kept.
			InstanceBlockInfo block = _levelInfo != null ? _levelInfo.m_currentInstantBlockInfo : null;
			if (block != null)
			{
				m_currentBlockType = block.m_blockType;
				m_currentBlockDifficultyScore = block.m_difficulty;
			}
		}

		public void OnCollisionEnter(Collision collisionInfo)
		{
			CountContact(collisionInfo, 1);
		}

		public void OnCollisionExit(Collision collisionInfo)
		{
			CountContact(collisionInfo, -1);
		}

		private void CountContact(Collision collisionInfo, int change)
		{
			if (_levelInfo == null)
			{
				return;
			}
			int layerBit = 1 << collisionInfo.collider.gameObject.layer;
			// A layer in both masks counts as ground only.
			if ((layerBit & (int)_levelInfo.m_groundMask) != 0)
			{
				// Clamped at zero because Reset clears the counters while contacts may still be
				// open, and their later exits would otherwise push the count below zero.
				_groundContacts = Mathf.Max(0, _groundContacts + change);
			}
			else if ((layerBit & (int)_levelInfo.m_obstacleMask) != 0)
			{
				_obstacleContacts = Mathf.Max(0, _obstacleContacts + change);
			}
		}

		public void OnGUI()
		{
			GUILayout.Label(string.Format("Grounded : {0}\nJumping : {1} ({2})\nOn Obstacle : {3}", m_IsGrounded, m_IsJumping, m_jumpingState, m_IsOnObstacle), new GUILayoutOption[0]);
		}
	}
}
