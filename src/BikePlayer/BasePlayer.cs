/*
 * Wraps a BikeController, built in Awake, and exposes its state through read-only properties for
 * spline and HUD consumers. Start then builds the animation and focus objects, and SetLevelInfo
 * builds the bend state and passes level data on, so it has to follow Start. Each Update
 * recomputes the base speed from road slope and difficulty before the controller runs, and
 * FixedUpdate checks for landings before the controller's physics step. Road speed is always
 * written as speed modifier times base speed through the two setters.
 */
using UnityEngine;
using Fenrivel;
using Fenrivel.Events;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
    public class BasePlayer : EventMonoBehavior, IPlayerSplineInfo
    {
        protected const float MAX_SPEED_RATIO = 1.1f;
        protected const float NORMAL_ACCELATOR = 1.0f;
        protected const float DRAG_ACCELATOR = -1.0f;
        protected const float SPEED_UP_STEP = 0.25f;
        protected const float SPEED_UP_DRAG = -1.0f;
        protected const float SLOPE_UP_DRAG_MAX = 1.0f;
        protected const float SLOPE_DOWN_DRAG_MAX = 10.0f;
        protected const float MAX_SPEED_UP_ACCELATOR = 3.0f;


        // Bike controller
        protected BikeController _bikeController;

        // Animation and model related class
        public Transform m_FrontWheel;             //  Transform of front wheel
        public Transform m_RearWheel;              //  Transform of rear wheel

        // Collider components
        public PhysicMaterial m_bikeFallPhysicMaterial;
        public PhysicMaterial m_bikeRuningPhysicMaterial;
        public CapsuleCollider m_PlayerCollider;
        public MeshCollider m_FrontWheelCollider;   //  Mesh collider of front wheel mesh (Referenced as mesh from graphic)
        public MeshCollider m_RearWheelCollider;    //  Mesh collider of rear wheel mesh (Referenced as mesh from graphic)
        protected PlayerBendState _playerBendingState;

        protected PlayerAnimation _playerAnimation;
        private bool _prevIsGrounded;

        public Transform m_AliveRootTransform;
        public Transform m_DeadRootTransform;
        public SkinnedMeshRenderer[] m_characterAliveSkinedMeshRenderers;
        public bool m_dontModifyY = true;
        protected PlayerFocus _playerFocus;             //  Player focus for changing eyes direction & eyebrow position
        public Animator m_PlayerAnimator;
        public AnimationClip m_DriveTrainAnimation;

        private Transform _thisTransform;

        public Transform m_cachTransform { get { return _thisTransform; } }

        private float _afterJumpDuration = 0.0f;
        // 1 : original, < 1 : slower, > 1 : faster
        private float _speedModifier = 0;       
        /// <summary>
        /// Starts at zero, so road speed stays zero until StartOnRoad sets the modifier to 1. This
        /// setter and m_BaseSpeed both rewrite road speed as modifier × base: modifier 1.2 with
        /// base 10 gives 12.
        /// </summary>
        public float m_SpeedModifier
        {
            get { return _speedModifier; }
            set
            {
                _speedModifier = value;
                _bikeController.m_RoadSpeed = _speedModifier * _baseSpeed;
            }
        }

        public float m_Speed
        {
            get { return _bikeController.m_RoadSpeed; }
        }

        private float _baseSpeed = 0.0f;
        public float m_BaseSpeed
        {
            get { return _baseSpeed; }
            set
            {
                _baseSpeed = value;
                _bikeController.m_RoadSpeed = m_SpeedModifier * _baseSpeed;
            }
        }
        
        protected bool _disableJump = false;

        // ------------------------------------------------
        // Properties for info-sharing between components
        // ------------------------------------------------
        virtual public bool m_isAuthPlayer { get { return true; } }

        public bool m_IsGrounded { get { return _bikeController.m_IsGrounded; } }

        virtual public bool m_isMoving { get { return _bikeController.m_movingState == EBikeMoving.MOVING; } }
        //  Current velocity
        public Vector3 m_worldVelocity { get { return _bikeController.m_worldVelocity; } }

        //  The node index of the path which player is riding on
        public int m_nodeIdx { get { return _bikeController.m_currentStartIndexOnSpline; } }

        //  Normalized position on the current path (node) of which the player is on.
        public float m_normalizedSplinePos { get { return _bikeController.m_normalizeSplinePosFromStartIndex; } }

        //  The tangent of the path which bike is currently riding on
        public Vector3 m_currentSplineTangent { get { return _bikeController.m_CurrentSplineTangent; } }

        //  The position of current road spline of the player.
        public Vector3 m_currentSplinePosition { get { return _bikeController.m_roadCenterPos; } }

        /// <summary>
        /// Jumping needs both the controller's permission and _disableJump to be false.
        /// </summary>
        public bool m_CanJump { get { return _bikeController.m_CanJump && !_disableJump; } }
        public float m_CentripetalAccelation { get { return _bikeController.m_CentripetalAccelation; } }
        public bool m_IsTurning { get { return _bikeController.m_IsTurning; } }
        public bool m_IsTurningLeft { get { return _bikeController.m_IsTurningLeft; } }
        public bool m_IsTurningRight { get { return _bikeController.m_IsTurningRight; } }

        public float m_CurrentLeanDegree
        {

            get { return _bikeController.m_CurrentLeanDegree; }
        }

        /// The maximum degree of leaning (in degree) for now..
        public float m_MaxLeanDegree
        {
            get { return _bikeController.m_MaxLeanDegree; }
        }

        public RoadSpline m_playerRoadSpline { get { return _bikeController.m_currentRoadSpline; } }
        
        public bool m_isDead { get { return _bikeController.m_movingState == EBikeMoving.FALL; } }

        public bool m_isMovingOffset { get { return _bikeController.m_TargetOffSetSpeed != 0.0f; } }
        public bool m_isMovingOffsetLeft { get { return _bikeController.m_TargetOffSetSpeed < 0.0f; } }
        public bool m_isMovingOffsetRight { get { return _bikeController.m_TargetOffSetSpeed > 0.0f; } }
        /// <summary>
        /// True within 0.1 of either lateral limit; with m_MaxOffSetX of 2 that is an offset of 1.9
        /// or more, or −1.9 or less.
        /// </summary>
        public bool m_isAtRoadEdge { get { return _bikeController.m_OffsetX >= _bikeController.m_MaxOffSetX - 0.1f || _bikeController.m_OffsetX <= 0.1f - _bikeController.m_MaxOffSetX; } }

        public bool m_climbHill
        {
            get;
            protected set;
        }
        public bool m_goingDownHill
        {
            get;
            protected set;
        }

        public float m_wheelRadius
        {
            get;
            protected set;
        }


        public ColliderInfo.ESurfaceType m_currentSurface
        {
            get;
            set;
        }

        private IGameDifficultyInfo _difficultyInfo;
        /// <summary>
        /// Returns the same difficulty speed UpdateSpeed starts its limit from; UpdateSpeed also
        /// caps base speed at 1.1 times this value.
        /// </summary>
        public float m_minimumSpeed { get { return _difficultyInfo.m_currentBikeSpeed; } }
        private float _speedUpAccelator;
        public float m_speedUpAccelator { get { return _speedUpAccelator; } }

        public bool m_IsBending { get { return _playerBendingState.m_IsBending; } }


        protected virtual void Start()
        {
            InitializeEventClient();
            _playerFocus = new PlayerFocus(m_cachTransform);
            _playerAnimation = new PlayerAnimation(this, m_AliveRootTransform, m_DeadRootTransform, m_characterAliveSkinedMeshRenderers, this, _playerFocus);
            _prevIsGrounded = m_IsGrounded;
            // Awake has already run, so the controller exists when this setting is copied into it.
            _bikeController.m_dontModifyY = m_dontModifyY;
        }


        protected virtual void Awake()
        {
            _baseSpeed = 0.0f;
            _thisTransform = transform;
            // Created in Awake because Start and nearly every property dereference it.
            _bikeController = new BikeController(this);
        }

        virtual public void StartRunning()
        {
            _bikeController.StartRunning();
        }

        virtual public void StartOnRoad(RoadSpline roadSpline, float splineSpeed, Vector3 startPos, float startOffset)
        {
            // The modifier is set to 1 before the base speed, so the last assignment leaves road
            // speed equal to splineSpeed.
            _bikeController.StartOnRoad(roadSpline, splineSpeed, startPos, startOffset);
            // Set speed modifier
            m_SpeedModifier = 1.0f;
            m_BaseSpeed = splineSpeed;
        }

        virtual public void StartOnRoad(RoadSpline roadSpline, float splineSpeed, float startOffset=0)
        {
            // This overload gives the controller a speed of 0 and then sets road speed through the
            // properties, so it still ends at splineSpeed.
            _bikeController.StartOnRoad(roadSpline, 0.0f, startOffset);
            // Set speed modifier
            m_SpeedModifier = 1.0f;
            m_BaseSpeed = splineSpeed;

        }

        public void StopBike()
        {
            _bikeController.StopBike();
        }

        public void OnJumpEvent()
        {
            _bikeController.Jump(2.0f);
        }

        public void SetGameDifficultyInfo(IGameDifficultyInfo difficultyInfo)
        {
            _difficultyInfo = difficultyInfo;
        }

        public void SetLevelInfo(ILevelInfo levelInfo)
        {
            _levelInfo = levelInfo;
            // _playerAnimation is created in Start, so calling this earlier gives the bend state a
            // null animation; Update needs the bend state to exist.
            _playerBendingState = new PlayerBendState(_playerAnimation,  m_PlayerCollider, 0.5f, levelInfo);
            _bikeController.SetLevelInfo(levelInfo);
        }

        private ILevelInfo _levelInfo;
        public ILevelInfo m_levelInfo
        {
            get
            {
                return _levelInfo;
            }
        }

        public ILevelInfo GetLevelInfo()
        {
            return _levelInfo;
        }

        private void UpdateHeightFromGround()
        {
            // A landing is a false-to-true change of the grounded flag between physics steps; it
            // runs before the controller's FixedUpdate, so it compares against the previous step.
            if (_prevIsGrounded == false && m_IsGrounded == true)
            {
                //  Landed (from air to ground)
                Land();
            }
            _prevIsGrounded = m_IsGrounded;
        }

        protected virtual void Land()
        {
            // Landings at a speed of 1 or less send no BIKE_LAND event.
            if (m_Speed > 1.0f)
            {
                SendEvent(EMTBEventType.BIKE_LAND, GetInstanceID());
            }
        }

        protected virtual void UpdateSpeed()
        {
            // The acceleration applied above the limit defaults to −1 (drag) and the limit to the
            // difficulty speed; below the limit, speed rises at a quarter of that speed per
            // second.
            float speedAccelator = DRAG_ACCELATOR;

            float maxSpeed = _difficultyInfo.m_currentBikeSpeed;
            float adjustSpeed = _difficultyInfo.m_currentBikeSpeed / 4;

            if (m_IsGrounded || _bikeController.m_IsOnObstacle)
            {
                SplinePoint beginPoint = m_levelInfo.m_beginCurrentSplinePoint;
                SplinePoint endPoint = m_levelInfo.m_endCurrentSplinePoint;
                if (beginPoint != null && endPoint != null)
                {
                    // Slope is the y part of the unit vector from the current spline segment's
                    // start to its end, used only while grounded or on an obstacle.
                    Vector3 splineDiff = endPoint.m_position - beginPoint.m_position;
                    splineDiff.Normalize();

                    //  find the acceleration of the bike if the road slope is uphill
                    if (splineDiff.y > 0)
                    {

                        //  reserved for the speed-up actions
                        if (_speedUpAccelator <= 0)
                        {
                            // Uphill the drag scales with the slope and the limit drops by a
                            // quarter of it: difficulty speed 20 and slope 0.2 give −0.2 and a
                            // limit of 19. Drag is skipped while a speed-up is active.
                            speedAccelator = speedAccelator * NORMAL_ACCELATOR * splineDiff.y;

                        }

                        maxSpeed = maxSpeed * (1 - splineDiff.y * SPEED_UP_STEP);
                    }
                    else if (splineDiff.y < 0)
                    {
                        // Downhill the negative slope flips drag into a push, slope −0.2 giving
                        // +2, while the limit falls from 20 to 16, so speed above the limit keeps
                        // rising.
                        speedAccelator = speedAccelator * splineDiff.y * SLOPE_DOWN_DRAG_MAX;
                        maxSpeed += maxSpeed * splineDiff.y;
                    }
                    else
                    {
                        //  Considers too floating after the jumping action
                        if (!_bikeController.m_IsJumping && _afterJumpDuration > 0.0f)
                        {
                            // On flat ground the post-jump timer counts down, but only while the
                            // bike is not jumping.
                            _afterJumpDuration -= Time.deltaTime;
                        }
                    }
                }

            }

            if (m_isMoving)
            {
                // The two checks run in sequence, so a rise that overshoots the limit is corrected
                // by speedAccelator in the same frame.
                if (m_BaseSpeed < maxSpeed)
                {
                    m_BaseSpeed += Time.deltaTime * adjustSpeed;
                }

                if (m_BaseSpeed > maxSpeed)
                {
                    m_BaseSpeed += Time.deltaTime * speedAccelator;
                }

                if (_speedUpAccelator > 0)
                {
                    m_BaseSpeed += Time.deltaTime * _speedUpAccelator;
                    // The speed-up adds its value per second, then decays by 1 per second until it
                    // reaches zero.
                    _speedUpAccelator = Mathf.Max(0, _speedUpAccelator + Time.deltaTime * DRAG_ACCELATOR);
                }

                // Final cap: with difficulty speed 20, base speed never exceeds 22 while moving.
                m_BaseSpeed = Mathf.Min(MAX_SPEED_RATIO * m_minimumSpeed, m_BaseSpeed);
            }
        }

        private void UpdateUpHillDownHill()
        {
            // 16 degrees in radians, about 0.279; a pitch below its negative counts as climbing
            // and one above it as going downhill.
            float degreeOf16deg = 16.0f / 180.0f * Mathf.PI;
            m_climbHill = _bikeController.m_roadPitchRad < -degreeOf16deg;
            m_goingDownHill = _bikeController.m_roadPitchRad > degreeOf16deg;
        }



        protected virtual void LateUpdate()
        {
            _bikeController.LateUpdate();
        }

        protected virtual void Update()
        {
            //  Update animation & controller
            _playerAnimation.Update();

            // Speed is updated before the controller so the controller works with this frame's
            // road speed.
            UpdateSpeed();
            _bikeController.Update();
            UpdateUpHillDownHill();

            _playerBendingState.Update();
        }

        void FixedUpdate()
        {
            UpdateHeightFromGround();
            _bikeController.FixedUpdate();
        }

    }
}
