/*
 * Drives a bike rigidbody along a chain of road splines. Each physics step advances a spline
 * parameter by road speed, places the body at the spline point plus a sideways offset, and hands
 * rotation and ground/air tracking to three helper state objects. StartOnRoad places the bike and
 * sets the current spline, so it must run before FixedUpdate moves anything. FixedUpdate moves the
 * bike, Update bleeds off leftover rigidbody velocity, and LateUpdate adds up the distance ridden.
 * A fall shrinks the capsule, switches to the fall material and stores a resume offset, which
 * ResumeOnSpline later uses to put the bike back. SetNextRoad queues a road that forward
 * evaluation switches to when the last node is reached.
 */
using Fenrivel.Events;
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.BikePlayer
{

	/// <summary>
	/// Holds the per-ride spline state: a segment start index found by search, a parameter within
	/// that segment, and the world point and tangent there. Offset, rotation and air behaviour are
	/// delegated to the three state objects built in the constructor.
	/// </summary>
	public class BikeController
	{
		private float _RoadSpeed;

		/// <summary>
		/// Applied on every read of m_RoadSpeed; a stored speed of 20 with a ratio of 0.5 moves the
		/// bike 10 units per second along the spline.
		/// </summary>
		public float m_RoadSpeedRatio = 1f;

		private BasePlayer _player;

		private Transform _transform;

		private Rigidbody _rigidBody;

		/// <summary>
		/// Its length, not only its direction, sets how fast the normalized parameter advances,
		/// because the change rate is road speed divided by this length.
		/// </summary>
		private Vector3 _currentSplineTangent;

		/// <summary>
		/// Spline centre under the bike; the body position is this point plus the sideways offset
		/// along the right direction.
		/// </summary>
		private Vector3 _currentSplineWorldPos;

		/// <summary>
		/// Centre from the previous LateUpdate, used to measure distance ridden.
		/// </summary>
		private Vector3 _prevSplineWorldPos;

		/// <summary>
		/// Spline velocity from the previous step, read by the rotation state and by the
		/// anti-bounce damping.
		/// </summary>
		private Vector3 _prevBikeSpeed;

		/// <summary>
		/// Previous spline velocity, used to take the sideways change per second that becomes the
		/// turning value.
		/// </summary>
		private Vector3 _prevRoadSpeedWithOutOffset;

		/// <summary>
		/// Smoothed sideways acceleration of the path; above 2 counts as turning right, below -2 as
		/// turning left.
		/// </summary>
		private float _currentRoadSplineCentripetal;

		/// <summary>
		/// Parameter within the segment that begins at the current start index; forward evaluation
		/// keeps it at or below 1 by moving to later segments.
		/// </summary>
		private float _currentNormalizeSplinePos;

		private RoadSpline _nextRoad;

		/// <summary>
		/// Body position from the previous FixedUpdate, used for m_worldVelocity.
		/// </summary>
		private Vector3 _prevWorldPos;

		private PhysicMaterial _bikeFallPhysicMaterial;

		private PhysicMaterial _bikeRunningPhysicMaterial;

		private CapsuleCollider _playerCollider;

		private MeshCollider _frontWheelCollider;

		private MeshCollider _rearWheelCollider;

		/// <summary>
		/// Capsule size captured at construction and restored after a fall halves it.
		/// </summary>
		private float _cachCapsuleHieght;

		private float _cachCapsuleRadius;

		/// <summary>
		/// Sideways position to resume at after a fall, clamped to plus or minus m_MaxOffSetX.
		/// </summary>
		private float _resumeOffSetX;

		/// <summary>
		/// Distance along the road to push the resume spot ahead; zero means resume in place.
		/// </summary>
		private float _resumeOffSetZ;

		private ILevelInfo _levelInfo;

		private Transform _frontWheelTransform;

		private Transform _rearWheelTransform;

		/// <summary>
		/// When false, the centre point moves straight along the last tangent instead of being
		/// sampled from the spline.
		/// </summary>
		private bool _splineFollowingEnabled;

		private Vector3 _previousTangent;

        /// <summary>
        /// When set, only x and z of the body are driven from the spline, leaving y to physics.
        /// </summary>
        public bool m_dontModifyY { get; set; }

		private BikeOffsetState _bikeOffsetState;

		private BikeInAir.BikeInAirState _bikeInAirState;

		private BikeRotationState _bikeRotationState;


		public RoadSpline m_currentRoadSpline { get; private set; }

		public Vector3 m_roadCenterPos
		{
			get
			{
				return _currentSplineWorldPos;
			}
		}

		public float m_roadPitchRad
		{
			get
			{
				return _bikeRotationState.m_roadPitchRad;
			}
		}

		public Vector3 m_position
		{
			get
			{
				return _rigidBody.position;
			}
		}

		public bool m_enableResumeOnSpline { get; set; }

		public Vector3 m_velocity { get; private set; }

		public float m_leanMultiply
		{
			get
			{
				return this._bikeRotationState.m_leanMultiply;
			}
		}

		public float m_CurrentLeanDegree
		{
			get
			{
				return this._bikeRotationState.m_CurrentLeanDegree;
			}
		}

		public float m_MaxLeanDegree
		{
			get
			{
				return _bikeRotationState.m_MaxLeanDegree;
			}
		}

		/// <summary>
		/// Finite difference of the body position over one physics step, refreshed on every
		/// FixedUpdate whatever the moving state.
		/// </summary>
		public Vector3 m_worldVelocity { get; private set; }

		/// <summary>
		/// Reads return the stored speed times m_RoadSpeedRatio; writes store the raw value.
		/// </summary>
		public float m_RoadSpeed
		{
			get
			{
				return _RoadSpeed * m_RoadSpeedRatio;
			}

			set
			{
				_RoadSpeed = value;
			}
		}

		public EBikeMoving m_movingState { get; private set; }

		public float m_CentripetalAccelation
		{
			get
			{
				return _bikeRotationState.m_centripetalAccelation;
			}
		}

		public bool m_IsTurning
		{
			get
			{
				return m_IsTurningLeft || m_IsTurningRight;
			}
		}

		public bool m_IsTurningLeft
		{
			get
			{
				return _currentRoadSplineCentripetal < -2f;
			}
		}

		public bool m_IsTurningRight
		{
			get
			{
				return _currentRoadSplineCentripetal > 2f;
			}
		}

		public float m_OffsetXRatio
		{
			get
			{
				return _bikeOffsetState.m_OffsetXRatio;
			}
		}

		public Vector3 m_CurrentSplineTangent
		{
			get
			{
				return _currentSplineTangent;
			}
		}

		public float m_MaxOffSetX
		{
			get
			{
				return _bikeOffsetState.m_MaxOffSetX;
			}
		}

		public float m_OffsetX
		{
			get
			{
				return _bikeOffsetState.m_OffsetX;
			}
		}

		public bool m_isSideStepping
		{
			get
			{
				return _bikeOffsetState.m_isSideStepping;
			}
		}

		public float m_HeightFromGround
		{
			get
			{
				return _bikeInAirState.m_heightFromGround;
			}
		}

		public Level.BlockInfo.EBlockType m_currentBlockType
		{
			get
			{
				return _bikeInAirState.m_currentBlockType;
			}
		}

		public EDifficultyScore m_currentBlockDifficultyScore
		{
			get
			{
				return _bikeInAirState.m_currentBlockDifficultyScore;
			}
		}

		public bool m_IsGrounded
		{
			get
			{
				return _bikeInAirState.m_IsGrounded;
			}
		}

		public bool m_IsOnObstacle
		{
			get
			{
				return _bikeInAirState.m_IsOnObstacle;
			}
		}

		public bool m_IsJumping
		{
			get
			{
				return _bikeInAirState.m_IsJumping;
			}
		}

		public Collider m_lastSurfaceCollider
		{
			get
			{
				return _bikeInAirState.m_lastSurfaceCollider;
			}
		}

		public float m_totalRoadDistance { get; private set; }

		/// <summary>
		/// Jumping also requires the MOVING state, so a stopped or fallen bike cannot jump.
		/// </summary>
		public bool m_CanJump
		{
			get
			{
				return _bikeInAirState.m_CanJump && m_movingState == EBikeMoving.MOVING;
			}
		}

		public float m_TargetOffSetSpeed
		{
			get
			{
				return this._bikeOffsetState.m_TargetOffSetSpeed;
			}
			set
			{
				_bikeOffsetState.m_TargetOffSetSpeed = value;
			}
		}

		/// <summary>
		/// Recomputed on each read by scanning all segments. While following, each segment is
		/// sampled at the current parameter and the one nearest the centre point wins. Otherwise
		/// the nearest node is picked whose direction to the next node does not point back at the
		/// centre point (dot product of at least -0.05). Returns -1 when no segment qualifies, such
		/// as a spline with fewer than two nodes.
		/// </summary>
		public int m_currentStartIndexOnSpline
		{
			get
			{
				var currentPos = _currentSplineWorldPos;
				int startIndex = -1;
				if( this._splineFollowingEnabled)
				{
					var minDist = float.MaxValue;
					for (int i = 0; i < m_currentRoadSpline.m_nodeCount - 1; i++)
					{
						var pos = m_currentRoadSpline.GetPoint(i, _currentNormalizeSplinePos);
						var dist = (pos - currentPos).sqrMagnitude;
						if (dist < minDist)
						{
							minDist = dist;
							startIndex = i;
						}
					}
				}
				else
				{
					var minDist = float.MaxValue;
					for (int i = 0; i < m_currentRoadSpline.m_nodeCount - 1; i++)
					{
						var currentPoint = m_currentRoadSpline.GetPoint(i, 0);
						var nextPoint= m_currentRoadSpline.GetPoint(i + 1, 0);
						var currentDir = currentPos - currentPoint;
						var dist = currentDir.sqrMagnitude;

						if (dist < minDist && Vector3.Dot(nextPoint - currentPoint, currentDir) >= -0.05f)
						{
							minDist = dist;
							startIndex = i;
						}
					}

				}
				return startIndex;
			}
		}

		public float m_normalizeSplinePosFromStartIndex
		{
			get
			{
				return _currentNormalizeSplinePos;
			}
		}

		public BasePlayer m_player
		{
			get
			{
				return _player;
			}
		}

		public bool m_splineFollowingEnabled
		{
			get
			{
				return _splineFollowingEnabled;
			}
		}

		/// <summary>
		/// Caches the player's rigidbody, colliders, wheels and materials. The rotation state is
		/// created before the in-air state because the in-air state is given it.
		/// </summary>
		public BikeController(BasePlayer basePlayer)
		{
			_player = basePlayer;
			_splineFollowingEnabled = true;
			_transform = basePlayer.transform;
			_rigidBody = basePlayer.GetComponent<Rigidbody>();
			_bikeFallPhysicMaterial = basePlayer.m_bikeFallPhysicMaterial;
			_bikeRunningPhysicMaterial = basePlayer.m_bikeRuningPhysicMaterial;
			_playerCollider = basePlayer.m_PlayerCollider;
			_rearWheelCollider = basePlayer.m_RearWheelCollider;
			_frontWheelCollider = basePlayer.m_FrontWheelCollider;
			_cachCapsuleHieght = _playerCollider.height;
			_cachCapsuleRadius = _playerCollider.radius;
			_frontWheelTransform = basePlayer.m_FrontWheel;
			_rearWheelTransform = basePlayer.m_RearWheel;
			_bikeOffsetState = new BikeOffsetState();
			_bikeRotationState = new BikeRotationState(30f, 1.5f);
			_bikeInAirState = new BikeInAir.BikeInAirState(_rigidBody, _bikeRotationState, basePlayer);
		}

		/// <summary>
		/// Must be called before Jump or the collider-based Fall, since both read layer masks from
		/// the level info.
		/// </summary>
		public void SetLevelInfo(ILevelInfo levelInfo)
		{
			_levelInfo = levelInfo;
			_bikeInAirState.SetLevelInfo(levelInfo);
		}

		/// <summary>
		/// Zeroes rigidbody motion, clears offset and air state, returns the parameter to 0 and
		/// stops the bike. The current spline, road speed and transform are left alone.
		/// </summary>
		public void Reset()
		{
			ClearForceAndTorque();
			_bikeOffsetState.Reset();
			_bikeInAirState.Reset();
            _splineFollowingEnabled = true;
			_currentNormalizeSplinePos = 0f;
			_prevBikeSpeed = Vector3.zero;
			_prevRoadSpeedWithOutOffset = Vector3.zero;
			m_movingState = EBikeMoving.STOP;
			m_totalRoadDistance = 0f;
		}

		/// <summary>
		/// FALL is kept here and in StartRunning, so a fallen bike needs Reset, StartOnRoad or a
		/// snap revive to leave that state.
		/// </summary>
		public void StopBike()
		{
			if (m_movingState != EBikeMoving.FALL)
			{
				m_movingState = EBikeMoving.STOP;
			}
		}


		public void StartRunning()
		{
			if (m_movingState != EBikeMoving.FALL)
			{
				m_movingState = EBikeMoving.MOVING;
			}
		}

        private int GetSplineNodeIndexByDistance(float headStartDistance)
        {
            return m_currentRoadSpline.GetNodeIndexByDistance(headStartDistance);
		}

        /// <summary>
        /// Picks the segment whose start node is nearest basePos without lying behind it, then
        /// places the bike on that start node rather than at basePos itself.
        /// </summary>
        public void StartOnRoad(RoadSpline roadSpline, float splineSpeed, Vector3 basePos, float startOffset)
		{
			var minDist = float.MaxValue;
			var startIndex = 0;
			float offSetX = 0f;

			//find start index
			for (int i = 0; i < roadSpline.m_nodeCount - 1; i++)
			{
				var currentPoint = roadSpline.GetPoint(i, 0);
				var nextPoint = roadSpline.GetPoint(i + 1, 0);
				var currentDir = basePos - currentPoint;
				var dist = currentDir.sqrMagnitude;

				if (dist < minDist && Vector3.Dot(nextPoint - currentPoint, currentDir) >= -0.05f)
				{
					var distBetweenNodeId = (nextPoint - currentPoint).magnitude;
					offSetX = distBetweenNodeId - currentDir.magnitude;
					minDist = dist;
					startIndex = i;
				}
			}
			Reset();
			m_currentRoadSpline = roadSpline;
			m_RoadSpeed = splineSpeed;
			_currentSplineTangent = m_currentRoadSpline.GetTangent(startIndex, 0);
			_currentSplineWorldPos = m_currentRoadSpline.GetPoint(startIndex, 0);
			// Casts down from 2 units above the spline point for up to 10 units to land on the
			// collider beneath; if nothing is hit, the spline point is used.
			var ray = new Ray(_currentSplineWorldPos + Vector3.up * 2f, Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 10f))
			{
				_transform.position = hit.point;
			}
			else
			{
				_transform.position = _currentSplineWorldPos;
			}

			_transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
			_bikeRotationState.m_rotation = _transform.rotation;

			// Restores the running material and full capsule in case the previous ride ended in a
			// fall.
			_playerCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			_playerCollider.radius = _cachCapsuleRadius;
			_playerCollider.height = _cachCapsuleHieght;
			_frontWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			_rearWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			// Setting both previous positions to the start point makes the first LateUpdate add no
			// distance.
			_prevWorldPos = _currentSplineWorldPos;
			_prevSplineWorldPos = _currentSplineWorldPos;
			_bikeInAirState.Update();
		}

		/// <summary>
		/// Same placement, but the start node comes from a distance along the spline instead of a
		/// world position.
		/// </summary>
		public void StartOnRoad(RoadSpline roadSpline, float splineSpeed, float headStartDistanceOffset = 0)
		{
			Reset();
			m_currentRoadSpline = roadSpline;
			m_RoadSpeed = splineSpeed;
			int startIndex = GetSplineNodeIndexByDistance(headStartDistanceOffset);
			_currentSplineTangent = m_currentRoadSpline.GetTangent(startIndex, 0);
			_currentSplineWorldPos = m_currentRoadSpline.GetPoint(startIndex, 0);
			var ray = new Ray(_currentSplineWorldPos + Vector3.up * 2f, Vector3.down);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 10f))
			{
				_transform.position = hit.point;
			}
			else
			{
				_transform.position = _currentSplineWorldPos;
			}

			_transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
			_bikeRotationState.m_rotation = _transform.rotation;

			_playerCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			_playerCollider.radius = _cachCapsuleRadius;
			_playerCollider.height = _cachCapsuleHieght;
			_frontWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			_rearWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
			_prevWorldPos = _currentSplineWorldPos;
			_prevSplineWorldPos = _currentSplineWorldPos;
			_bikeInAirState.Update();
		}


		/// <summary>
		/// Only a switch from disabled to enabled triggers a non-snap resume, which projects the
		/// dead-reckoned centre back onto the spline before following restarts.
		/// </summary>
		public void EnableSplineFollowingMode(bool enable)
		{
			if(enable != _splineFollowingEnabled)
			{
				if(enable)
				{
					ResumeOnSpline(false);
				}
			}
			_splineFollowingEnabled = enable;
		}

		public void ReviveBikeOnSpline()
		{
			if (m_movingState == EBikeMoving.FALL)
			{
                ResumeOnSpline(true);
            }
		}

		/// <summary>
		/// Releases the tangent pin on any previously queued road, then pins the new road's first
		/// tangent to the current road's last tangent so the handover has no kink. A current spline
		/// must already be set when a road is queued.
		/// </summary>
		public void SetNextRoad(RoadSpline nextRoad)
		{
			if (_nextRoad != null)
				_nextRoad.UnfixedTangent(0);
			_nextRoad = nextRoad;
			if (_nextRoad != null)
				_nextRoad.FixedTangent(0, m_currentRoadSpline.GetTangent(m_currentRoadSpline.m_nodeCount - 1, 0));
		}

		/// <summary>
		/// Halves the capsule and switches all three colliders to the fall material. The resume
		/// offset is clamped to the road, so with a maximum of 3 a request of 5 resumes at 3.
		/// </summary>
		private void PrivateFall(float resumeOffSetX, float resumeOffSetZ)
		{
			m_movingState = EBikeMoving.FALL;

			_playerCollider.height = 0.5f * _cachCapsuleHieght;
			_playerCollider.radius = 0.5f * _cachCapsuleRadius;
			_playerCollider.sharedMaterial = _bikeFallPhysicMaterial;
			_frontWheelCollider.sharedMaterial = _bikeFallPhysicMaterial;
			_rearWheelCollider.sharedMaterial = _bikeFallPhysicMaterial;
			_resumeOffSetX = Mathf.Clamp(resumeOffSetX, -m_MaxOffSetX, m_MaxOffSetX);
			_resumeOffSetZ = resumeOffSetZ;
		}

		/// <summary>
		/// Replaces only the spline reference; the index and parameter stay as they were.
		/// </summary>
		public void SwapRoad(RoadSpline newRoadSpline)
		{
			m_currentRoadSpline = newRoadSpline;
		}

		/// <summary>
		/// Adds a 1 rad/s spin about the local z axis, with its sign taken from the current roll,
		/// and resumes later with zero stored offsets.
		/// </summary>
		public void Fall()
		{
			if (_bikeRotationState.m_currentRollRad > 0)
				_rigidBody.AddRelativeTorque(new Vector3(0, 0f, 1), ForceMode.VelocityChange);
			else
				_rigidBody.AddRelativeTorque(new Vector3(0, 0f, -1), ForceMode.VelocityChange);
			PrivateFall(0, 0);
		}

		/// <summary>
		/// Applies the hit impulse, then plans a resume spot clear of the obstacle. When the
		/// obstacle's horizontal half-extent leaves room beside the bike, the spot is to the side
		/// away from it; otherwise it is further along the road.
		/// </summary>
		public void Fall(Vector3 impactForce, Vector3 impactPoint, Vector3 colliderPos, Collider collider)
		{
			_rigidBody.AddForceAtPosition(impactForce, impactPoint, ForceMode.Impulse);
			var ext = collider.bounds.extents;
			// Zeroing y keeps only the horizontal footprint of the obstacle.
			ext.y = 0f;
			float extMagnitude = ext.magnitude;
			var dir = _currentSplineTangent.normalized;
			var rightDir = Vector3.Cross(Vector3.up, dir);
			var resumeOffSetX = 0f;
			var resumeOffSetZ = 0f;
			if (extMagnitude < m_MaxOffSetX - 2 * _playerCollider.radius)
			{
				var centroidOtherSide = Vector3.Dot(colliderPos - _currentSplineWorldPos, rightDir);
				//other one in right side
				if (centroidOtherSide >= 0)
				{
					// Obstacle on the right of the centre: with half-extent 1, radius 0.5 and
					// offset 0 this gives 0 - 1.6 = -1.6, to the left.
					resumeOffSetX = _bikeOffsetState.m_OffsetX - (extMagnitude + _playerCollider.radius + 0.1f);
				}
				else
				{
					resumeOffSetX = extMagnitude + _playerCollider.radius + 0.1f - _bikeOffsetState.m_OffsetX;
				}
			}
			else
			{
				// Twice the sum of the obstacle's depth along the heading, the capsule radius, two
				// wheel radii and a 0.1 margin.
				resumeOffSetZ = 2f * (Mathf.Abs(Vector3.Dot(dir, ext)) + _playerCollider.radius + 2f * _player.m_wheelRadius + 0.1f);
			}
			//find out position based on spline by distance

			//move forward
			var wheelbase = (_frontWheelTransform.position - _rearWheelTransform.position).magnitude;
			int newStartIndex = 0;
			float newNormalizedSplinePos = 0f;
			RoadSpline newSpline;
			// The push distance becomes a time by dividing by road speed. This call can take the
			// queued road and clear _nextRoad, so planning past the road's end already commits the
			// handover.
			MoveSplineForward(m_RoadSpeed, _currentSplineTangent, resumeOffSetZ / m_RoadSpeed, m_currentRoadSpline,
				m_currentStartIndexOnSpline, _currentNormalizeSplinePos, out newStartIndex, out newNormalizedSplinePos, out newSpline);


			var newTangent = newSpline.GetTangent(newStartIndex, newNormalizedSplinePos).normalized;
			rightDir = Vector3.Cross(Vector3.up, newTangent);

			var newPos = newSpline.GetPoint(newStartIndex, newNormalizedSplinePos) + rightDir * resumeOffSetX;
			newPos.y = _transform.position.y;
			var front = (newPos - newTangent * (0.5f * wheelbase + 2f));
			var end = (newPos + newTangent * (0.5f * wheelbase));


			// The forward push keeps growing until the capsule at the candidate spot no longer
			// overlaps an obstacle, or the spot reaches the road's last node.
			while (Physics.CheckCapsule(front, end, _playerCollider.radius, (int)_levelInfo.m_obstacleMask))
			{
				resumeOffSetZ += 2f * (_playerCollider.radius + 2f * _player.m_wheelRadius + 0.1f);
				MoveSplineForward(m_RoadSpeed, _currentSplineTangent, resumeOffSetZ / m_RoadSpeed,
					newSpline, newStartIndex, newNormalizedSplinePos, out newStartIndex, out newNormalizedSplinePos, out newSpline);
				if (newStartIndex >= newSpline.m_nodeCount - 1)
					break;

				newTangent = newSpline.GetTangent(newStartIndex, newNormalizedSplinePos).normalized;
				rightDir = Vector3.Cross(Vector3.up, newTangent);

				newPos = newSpline.GetPoint(newStartIndex, newNormalizedSplinePos) + rightDir * resumeOffSetX;
				front = (newPos + newTangent * (0.5f * wheelbase));
				end = (newPos - newTangent * (0.5f * wheelbase));
			}
			//in case stay in front obstacle, Same position

			PrivateFall(resumeOffSetX, resumeOffSetZ);
		}

		/// <summary>
		/// Collision callbacks are passed straight to the in-air state, which tracks ground
		/// contact.
		/// </summary>
		public void OnCollisionExit(Collision collisionInfo)
		{
			_bikeInAirState.OnCollisionExit(collisionInfo);
		}

		public void OnCollisionEnter(Collision collisionInfo)
		{
			_bikeInAirState.OnCollisionEnter(collisionInfo);
		}

		/// <summary>
		/// Passes the side-step request to the offset state, which moves m_OffsetX toward the
		/// target on later updates.
		/// </summary>
		public void SideStep(float sideStepSpeed, float targetOffset)
		{
			_bikeOffsetState.SideStepping(sideStepSpeed, targetOffset);
		}

		/// <summary>
		/// Probes the ground 3 units ahead on the flat heading, casting from 5 units up for 10
		/// units. Sloped ground (normal y below 0.95), ground above that level, or no hit at all
		/// makes the jump use the road pitch; otherwise a drop ahead reduces the requested height.
		/// </summary>
		public void Jump(float height)
		{
			float roadDeltaHeight = 1f;
			float deltaHeightBaseOffset = 0f;
			float currentGroundNormalAngle = 1f;
			var tangentY = _currentSplineTangent;
			tangentY.y = 0f;
			tangentY.Normalize();
			var ray = new Ray(_rigidBody.position + 3 * tangentY + 5 * Vector3.up, Vector3.down);
			RaycastHit hitInfo;
			var hitCheck = false;
			if (Physics.Raycast(ray, out hitInfo, 10f, (int)_levelInfo.m_groundMask))
			{
				hitCheck = true;
				currentGroundNormalAngle = hitInfo.normal.y;
			}

			if (currentGroundNormalAngle < 0.95f || hitInfo.distance - 5 < 0f)
			{
				roadDeltaHeight = Mathf.Cos(-_bikeRotationState.m_roadPitchRad);
				deltaHeightBaseOffset = Mathf.Sin(-_bikeRotationState.m_roadPitchRad);

			}
			else if (hitCheck)
			{
				// Ground 1 unit lower ahead (hit distance 6) turns a requested height of 2 into 1,
				// never below 0.
				height -= (hitInfo.distance - 5f);
				if (height < 0f)
					height = 0f;

			}
			// Launch speed from v = sqrt(2gh); with gravity -9.81, a factor of 1 and height 2 this
			// is about 6.26.
			float deltaYPosY = Mathf.Sqrt(-2f * Physics.gravity.y * roadDeltaHeight * height);
			// Dividing by the cosine of the pitch and adding speed times its sine tilts the
			// take-off to match the slope.
			_bikeInAirState.Jump(deltaYPosY / roadDeltaHeight + m_RoadSpeed * deltaHeightBaseOffset);
		}

		private void ClearForceAndTorque()
		{
			_rigidBody.velocity = Vector3.zero;
			_rigidBody.angularVelocity = Vector3.zero;
		}

		/// <summary>
		/// Sends the revive event, clears motion and turns following back on. A snap restores
		/// colliders and offsets and moves the bike to the stored resume spot; otherwise it only
		/// re-projects the centre onto the spline and keeps the body where it is.
		/// </summary>
		private void ResumeOnSpline(bool snap)
		{
            _player.SendEvent(EMTBEventType.BIKE_REVIVED);
            ClearForceAndTorque();
			// Read before following is re-enabled, so the index search uses the mode that was in
			// effect until now.
			var startIndex = m_currentStartIndexOnSpline;
			_splineFollowingEnabled = true;
			if (snap)
			{
				_playerCollider.height = _cachCapsuleHieght;
				_playerCollider.radius = _cachCapsuleRadius;
				_playerCollider.sharedMaterial = _bikeRunningPhysicMaterial;
				_frontWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
				_rearWheelCollider.sharedMaterial = _bikeRunningPhysicMaterial;
				// Hands the stored sideways resume offset to the offset state.
				this._bikeOffsetState.Reset(_resumeOffSetX, 0f, 0);
				_prevBikeSpeed = Vector3.zero;
				_prevRoadSpeedWithOutOffset = Vector3.zero;
				this._bikeInAirState.Reset();
				// With no forward push, the bike is moved back to the current centre at the
				// restored offset, but only if it is still fallen.
				if (Mathf.Approximately(_resumeOffSetZ, 0f))
				{
					if (m_movingState == EBikeMoving.FALL)
					{
						_transform.position = _currentSplineWorldPos + _bikeOffsetState.m_OffsetX * Vector3.Cross(Vector3.up, _currentSplineTangent.normalized);
						_transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
						_bikeRotationState.m_rotation = _transform.rotation;
						_prevWorldPos = _currentSplineWorldPos;
						_prevSplineWorldPos = _currentSplineWorldPos;
					}
				}
				else
				{
					// Advances the stored push distance as a time at road speed; this may move
					// onto the queued road.
					var deltaT = _resumeOffSetZ / m_RoadSpeed;
					int newIndex = 0;
					float newNormalizeSplinePos = 0f;
					var currentSpline = m_currentRoadSpline;
					MoveSplineForward(m_RoadSpeed, _currentSplineTangent, deltaT, currentSpline,
						 startIndex, _currentNormalizeSplinePos, out newIndex, out newNormalizeSplinePos, out currentSpline);
					m_currentRoadSpline = currentSpline;
					startIndex = newIndex;
					_currentNormalizeSplinePos = newNormalizeSplinePos;
					_currentSplineWorldPos = m_currentRoadSpline.GetPoint(startIndex, _currentNormalizeSplinePos);
					_currentSplineTangent = m_currentRoadSpline.GetTangent(startIndex, _currentNormalizeSplinePos);
					_prevWorldPos = _currentSplineWorldPos;
					_prevSplineWorldPos = _currentSplineWorldPos;
					_transform.position = _currentSplineWorldPos;
					_transform.rotation = Quaternion.LookRotation(_currentSplineTangent);
					_bikeRotationState.m_rotation = _transform.rotation;
				}

				// Away from the last node the bike is left stopped until StartRunning; at the last
				// node the moving state is left unchanged.
				if (m_currentStartIndexOnSpline != m_currentRoadSpline.m_nodeCount - 1)
				{
					m_movingState = EBikeMoving.STOP;
				}
			}
			else
			{
				//Find closest position on spline
				var minDist = float.MaxValue;
				// Samples the current segment at steps of 0.001 and keeps the parameter whose
				// point is nearest the centre.
				var steps = 1000f;
				var min = Vector3.zero;
				var offset = 0f;
				while (offset < 1f)
				{
					var pos = m_currentRoadSpline.GetPoint(startIndex, offset);
					var dist = (_currentSplineWorldPos - pos).sqrMagnitude;
					if (dist < minDist)
					{
						minDist = dist;
						_currentNormalizeSplinePos = offset;
						min = pos;
					}
					offset += 1f / steps;
				}

				var tangent = m_currentRoadSpline.GetTangent(startIndex, _currentNormalizeSplinePos).normalized;
				var rightDir = Vector3.Cross(Vector3.up, tangent);
				_currentSplineWorldPos = min;
				// Signed sideways distance of the body from the new centre, so the bike does not
				// jump sideways when following resumes.
				_bikeOffsetState.m_OffsetX = Vector3.Dot(rightDir, (_rigidBody.position - min));
			}

		}

		public void UpdateTransformAndInAirState1(int splineStartIndex, float currentNormalizeSplinePos, float leanMultiply, float maxLeanAngle)
		{
			UpdateTransformAndInAirState(splineStartIndex, currentNormalizeSplinePos, leanMultiply, maxLeanAngle);
		}
		/// <summary>
		/// Sets the centre and spline velocity, derives the turning value, updates the offset,
		/// drives the body with MovePosition, then feeds speeds and air state to the rotation state
		/// and applies its rotation.
		/// </summary>
		private void UpdateTransformAndInAirState(int splineStartIndex, float currentNormalizeSplinePos, float leanMultiply, float maxLeanAngle)
		{
			float currentMagnitude;
			Vector3 normalizedDir;
			Vector3 currentSpeed;
			if (_splineFollowingEnabled)
			{
				_currentSplineWorldPos = m_currentRoadSpline.GetPoint(splineStartIndex, currentNormalizeSplinePos);
				//velocity using normal dir
				_currentSplineTangent = m_currentRoadSpline.GetTangent(splineStartIndex, currentNormalizeSplinePos);
				currentMagnitude = _currentSplineTangent.magnitude;
				normalizedDir = _currentSplineTangent / currentMagnitude;
				currentSpeed = m_RoadSpeed * normalizedDir;
			}
			else
			{

				currentMagnitude = _currentSplineTangent.magnitude;
				normalizedDir = _currentSplineTangent / currentMagnitude;
				currentSpeed = m_RoadSpeed * normalizedDir;
				// Without spline following, the centre dead-reckons along the last tangent at road
				// speed.
				_currentSplineWorldPos += currentSpeed * Time.deltaTime;
			}

			var newPos = _rigidBody.position;

			//Fix left and right change
			var rightDir = Vector3.Cross(Vector3.up, normalizedDir);
			var deltaBikeRoadSpeedWithOutOffsetX = Vector3.Dot(rightDir, currentSpeed - _prevRoadSpeedWithOutOffset) / Time.deltaTime;
			// Blending at 4 times delta time moves 8% toward the new value per 0.02 s step,
			// damping the turning value.
			_currentRoadSplineCentripetal = Mathf.Lerp(_currentRoadSplineCentripetal, deltaBikeRoadSpeedWithOutOffsetX, 4f * Time.deltaTime);
			_prevRoadSpeedWithOutOffset = currentSpeed;

			var finalSpeed = currentSpeed;

			_bikeOffsetState.Update(_splineFollowingEnabled, m_currentRoadSpline.GetWidth(splineStartIndex, _currentNormalizeSplinePos),
				m_RoadSpeed, m_IsTurningRight, m_IsTurningLeft);

			// No offset motion at the road edge. While turning, the offset speed goes only into
			// finalSpeed, so the stored previous speed leaves it out.
			if (!_bikeOffsetState.m_isAtEdge)
			{
				if (!m_IsTurning)
				{
					finalSpeed += _bikeOffsetState.m_currentOffsetSpeed * rightDir;
					currentSpeed += _bikeOffsetState.m_currentOffsetSpeed * rightDir;
				}
				else
				{
					finalSpeed += _bikeOffsetState.m_currentOffsetSpeed * rightDir;
				}
			}

			// Ground state is refreshed before the new position is applied and before the rotation
			// reads it.
			_bikeInAirState.Update();
			if (m_dontModifyY)
			{
				newPos.x = _currentSplineWorldPos.x + rightDir.x * _bikeOffsetState.m_OffsetX;
				newPos.z = _currentSplineWorldPos.z + rightDir.z * _bikeOffsetState.m_OffsetX;
			}
			else
			{
                newPos = _currentSplineWorldPos + _bikeOffsetState.m_OffsetX * rightDir;
			}

			_rigidBody.MovePosition(newPos);

			this._bikeRotationState.Update(finalSpeed, this._prevBikeSpeed, currentSpeed, _bikeInAirState.m_bikeInAirState,
				_bikeInAirState.m_jumpingState, _bikeInAirState.m_takeOffState, _bikeInAirState.m_groundHitInfo);

			_rigidBody.MoveRotation(this._bikeRotationState.m_rotation);
			this._prevBikeSpeed = currentSpeed;

		}

		/// <summary>
		/// Advances the parameter by rate times time. Past 1, the overshoot becomes time at the old
		/// rate and is reapplied at the next segment's rate. Example: parameter 0.9, rate 0.5, time
		/// 0.4 gives 1.1; the 0.2 s overshoot at a new rate of 20/10 = 2 gives 0.4 in the next
		/// segment. Reaching the last node with a road queued moves to node 0 of that road and
		/// clears the queue.
		/// </summary>
		private void EvaluateSplineForward(float changeRate, float roadSpeed, float time,
			RoadSpline currentRoadSpline, int currentIndex, float currentNormalizeSplinePos,
			out int newIndex, out float newNormalizeSplinePos, out RoadSpline newRoadSpline, out Vector3 newTangent)
		{
			newNormalizeSplinePos = currentNormalizeSplinePos + changeRate * time;
			newRoadSpline = currentRoadSpline;
			newIndex = currentIndex;
			while (newNormalizeSplinePos > 1f)
			{
				newIndex++;
				// This compares against newRoadSpline, so after a handover inside this loop the
				// bound comes from the new road's node count.
				if (newIndex < newRoadSpline.m_nodeCount)
				{
					if (newIndex == newRoadSpline.m_nodeCount - 1 && _nextRoad != null)
					{
						newIndex = 0;
						newRoadSpline = _nextRoad;
						_nextRoad = null;
					}
					var overTime = (newNormalizeSplinePos - 1f) / changeRate;
					var tangent = newRoadSpline.GetTangent(newIndex, 0f);
					changeRate = roadSpeed / tangent.magnitude;
					newNormalizeSplinePos = changeRate * overTime;

				}
				else
				{
					// Running past the last node with no next road clamps to parameter 0 of the
					// last node. FixedUpdate then sees index nodeCount - 1 and stops the bike.
					newIndex = newRoadSpline.m_nodeCount - 1;
					newNormalizeSplinePos = 0f;
					break;
				}

			}
			newTangent = newRoadSpline.GetTangent(newIndex, newNormalizeSplinePos);
		}

		private void EvaluateSplineChangeRate(float roadSpeed, Vector3 tangent,
			out float newChangeRate)
		{
			newChangeRate = roadSpeed / tangent.magnitude;
		}

		/// <summary>
		/// Walks from node to node, subtracting straight-line distances. An exact hit lands on that
		/// node at parameter 0; an overshoot places a fraction of the straight distance from the
		/// previous node, so a 10-unit chord overshot by 4 gives 0.6. If the distance outlasts the
		/// spline, the outputs stay at the start index with parameter 0 and a zero tangent.
		/// </summary>
		public void SetPositionBasedOnSplineLocation(int startIndex, float startNomalizeSplinePos, float distance,
			 out int newIndex, out float newNormalizedSplinePos, out Vector3 newTangent)
		{
			var startPos = m_currentRoadSpline.GetPoint(startIndex, startNomalizeSplinePos);
			newIndex = startIndex;
			newNormalizedSplinePos = 0f;
			newTangent = new Vector3();
			for (int i = startIndex + 1; i < m_currentRoadSpline.m_nodeCount; i++)
			{
				var actualPos = m_currentRoadSpline.GetPoint(i, 0f);
				var dist = (actualPos - startPos).magnitude;
				distance -= dist;
				//when is just right
				if (distance == 0f)
				{
					newIndex = i;
					newNormalizedSplinePos = 0f;
					newTangent = m_currentRoadSpline.GetTangent(newIndex, newNormalizedSplinePos);
					break;
				}
				//check out of range
				else if (distance < 0f)
				{
					newIndex = startIndex;
					var originPos = m_currentRoadSpline.GetPoint(i, 0f);
					var originDist = (originPos - m_currentRoadSpline.GetPoint(startIndex, 0f)).magnitude;
					newNormalizedSplinePos = (originDist + distance) / originDist;
					newTangent = m_currentRoadSpline.GetTangent(newIndex, newNormalizedSplinePos);
					break;
				}
				startPos = actualPos;
				startIndex++;
			}
		}

		/// <summary>
		/// Derives the change rate from the given tangent, then evaluates forward; the tangent
		/// found at the end is discarded.
		/// </summary>
		private void MoveSplineForward(float roadSpeed, Vector3 tangent1, float time,
			RoadSpline currentRoadSpline, int currentIndex, float currentNormalizeSplinePos,
			out int newIndex, out float newNormalizeSplinePos,out RoadSpline newRoadSpline)
		{
			float changeRate;
			EvaluateSplineChangeRate(roadSpeed, tangent1, out changeRate);
			EvaluateSplineForward(changeRate, roadSpeed, time, currentRoadSpline, currentIndex, currentNormalizeSplinePos,
				out newIndex, out newNormalizeSplinePos, out newRoadSpline, out tangent1);

		}

		public void LateUpdate()
		{
			// Adds the spline-centre displacement since the last call, so sideways offset and jump
			// height never count toward distance ridden. The placement code resets the previous
			// position, so a respawn adds no jump to the total.
			var distFromLastPos = (_currentSplineWorldPos - _prevSplineWorldPos).magnitude;
			m_totalRoadDistance += distFromLastPos;
			_prevSplineWorldPos = _currentSplineWorldPos;
		}

		/// <summary>
		/// On a downhill above about 5 degrees (0.0873 rad) while grounded and within 0.05 of the
		/// ground, pulls horizontal velocity toward the last spline speed and caps upward velocity
		/// at the slope-following estimate plus 5%. Otherwise horizontal rigidbody velocity decays
		/// toward zero at 12 times delta time, since position comes from MovePosition.
		/// </summary>
		private void UpdatePreventBouncing()
		{
			Vector3 finalVelocityAdjust = Vector3.zero;
			//still bouncing
			if (_currentSplineTangent.y < 0f && m_HeightFromGround < 0.05f &&
				_bikeInAirState.m_bikeInAirState == BikeRotationState.EBikeAirState.EGrounded && _bikeRotationState.m_roadPitchRad > 0.087264016f)
			{
				var splineGradient = Mathf.Tan(_bikeRotationState.m_roadPitchRad);
				// Slope-following vertical speed: with tan(pitch) 0.2 and horizontal speed 10 this
				// is -2.1.
				float estimateYVel = -(1f + 0.05f) * splineGradient * Mathf.Sqrt(_prevBikeSpeed.x * _prevBikeSpeed.x +
					_prevBikeSpeed.z * _prevBikeSpeed.z);

				finalVelocityAdjust.z = Mathf.Lerp(_rigidBody.velocity.z, _prevBikeSpeed.z, 24f * Time.deltaTime) - _rigidBody.velocity.z;
				finalVelocityAdjust.x = Mathf.Lerp(_rigidBody.velocity.x, _prevBikeSpeed.x, 24f * Time.deltaTime) - _rigidBody.velocity.x;
				if (estimateYVel < _rigidBody.velocity.y)
					finalVelocityAdjust.y = Mathf.Lerp(_rigidBody.velocity.y, estimateYVel, 24f * Time.deltaTime) - _rigidBody.velocity.y;
			}
			else
			{
				finalVelocityAdjust.z = Mathf.Lerp(_rigidBody.velocity.z, 0f, 12f * Time.deltaTime) - _rigidBody.velocity.z;
				finalVelocityAdjust.x = Mathf.Lerp(_rigidBody.velocity.x, 0f, 12f * Time.deltaTime) - _rigidBody.velocity.x;
			}

			_rigidBody.AddForce(finalVelocityAdjust, ForceMode.VelocityChange);
		}

		public void Update()
		{
			UpdatePreventBouncing();
		}

		public void FixedUpdate()
		{
			if (m_movingState == EBikeMoving.MOVING)
			{
				// The index is searched again every step, because only the parameter is stored.
				var startIndex = m_currentStartIndexOnSpline;
				var newSpline = m_currentRoadSpline;
				MoveSplineForward(m_RoadSpeed, _currentSplineTangent, Time.deltaTime, newSpline, 
					startIndex, _currentNormalizeSplinePos,
					 out startIndex, out _currentNormalizeSplinePos, out newSpline);

				m_currentRoadSpline = newSpline;

				// Reaching the last node places the bike there at parameter 0 and stops it.
				if (startIndex < m_currentRoadSpline.m_nodeCount - 1)
				{
					UpdateTransformAndInAirState(startIndex, _currentNormalizeSplinePos, m_leanMultiply, m_MaxLeanDegree);
				}
				else
				{
					UpdateTransformAndInAirState(m_currentRoadSpline.m_nodeCount - 1, 0f, m_leanMultiply,m_MaxLeanDegree);
					this.m_movingState = EBikeMoving.STOP;
				}
			}
			else if (m_movingState == EBikeMoving.STOP && _nextRoad != null
				&& m_currentRoadSpline != _nextRoad)
			{
				m_currentRoadSpline = _nextRoad;
				_nextRoad = null;
				_currentNormalizeSplinePos = 0f;
				_currentSplineWorldPos = m_currentRoadSpline.GetPoint(0, 0f);
				_currentSplineTangent = m_currentRoadSpline.GetTangent(0, 0f);
				m_movingState = EBikeMoving.MOVING;
			}
			else if (m_movingState == EBikeMoving.STOP && m_IsGrounded)
			{
				var velocity = this._rigidBody.velocity;
				velocity.x = 0f;
				velocity.z = 0f;
				this._rigidBody.velocity = velocity;
				this._rigidBody.angularVelocity = Vector3.zero;
			}
			else
			{
				_bikeInAirState.Update();

			}
			m_worldVelocity = (_rigidBody.position - _prevWorldPos) / Time.deltaTime;
			_prevWorldPos = _rigidBody.position;
		}


		/// <summary>
		/// Debug overlay in the lower half of the screen showing air-state details, ground height
		/// and whether a jump is possible.
		/// </summary>
		public void OnGUI()
		{
			GUILayout.BeginArea(new Rect(0f, 0.5f * Screen.height, Screen.width, 0.5f * Screen.height));
			GUI.color = Color.green;
			this._bikeInAirState.OnGUI();
			GUILayout.Label(string.Format("Height From Ground : {0}\nCan Jump : {1}", m_HeightFromGround, m_CanJump), new GUILayoutOption[0]);
			GUI.color = Color.white;
			GUILayout.EndArea();
		}
	}

}
