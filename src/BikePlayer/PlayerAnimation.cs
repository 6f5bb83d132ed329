/*
 * Drives a rider's Animator from the owning player's physics state and spins the bike's wheels to
 * match its speed. The constructor caches the player's animator, drivetrain clip and wheel
 * transforms, hashes the parameter and state names, and subscribes to events for death, jump,
 * landing, hurt and tricks; those handlers only raise animator values. Update must be called once
 * per frame. It reads the base layer and layer 3 states, clears one-shot flags whose target state
 * has been reached, and smooths the wheel angular velocity. It then sets drivetrain, shake weight,
 * lean, steer, attack-position, resume, stand-pedal and ducking values in that order.
 */
using UnityEngine;
using Fenrivel.Level;

namespace Fenrivel.BikePlayer
{
    public class PlayerAnimation
    {
        /// <summary>
        /// Values are Animator layer indices passed straight to SetLayerWeight, so they must match
        /// the controller's layer order.
        /// </summary>
        private enum ELayer
        {
            DEFAULT = 0,
            STEER = 1,
            SHAKE = 2
        }

        #region Variables
        private Animator _playerAnimator;
        private AnimationClip _driveTrainAnimation;
        private Transform _frontWheel;
        private Transform _rearWheel;
        private BasePlayer _basePlayer;
        private Transform _transform;
        /// <summary>
        /// Half the drivetrain clip length per 360 degrees, set once in the constructor;
        /// GetDriveTrain multiplies degrees per second by it to get a 0..1 drivetrain value.
        /// </summary>
        private float _driveTrainRatio;

        // animator parameters
        readonly private int _driveTrainHash;
        readonly private int _fallBoolHash;
        readonly private int _fallStateHash;
        readonly private int _jumpBoolHash;
        readonly private int _jumpStateHash;
        readonly private int _landBoolHash;
        readonly private int _landStateHash;
        readonly private int _inAirBoolHash;
        readonly private int _airborneStateHash;
        readonly private int _duckBoolHash;
        readonly private int _trickIntHash;
        readonly private int _trickIdleStateHash;
        readonly private int _leanFloatHash;
        readonly private int _noLeanHash;
        readonly private int _steerHash;
        readonly private int _resumeBoolHash;
        readonly private int _normalPedalStateHash;
        readonly private int _noSteerBoolHash;
        readonly private int _attackPositionBoolHash;
        readonly private int _standPedalBoolHash;
        readonly private int _leanStateHash;
        readonly private int _hurtHash;

        /// <summary>
        /// Trick-layer playing flag from the previous Update, so ResetTrickAnimatorParameter can
        /// detect the frame a trick returns to idle.
        /// </summary>
        private bool _prevPlayingTrickAnim;
        /// <summary>
        /// Both are refreshed at the start of every Update, from layer 0 and layer 3; the steering
        /// code also reads _currentState directly.
        /// </summary>
        private AnimatorStateInfo _currentState;
        private AnimatorStateInfo _trickState;
        // desiredAngularVelocity according to player current velocity
        private float _tragetAngularVelocity;
        // 自動調整到 目標AngularVelocity
        private float _currentAngularVelocity;
        // 自動調整到 目標Steering
        private float _currentSteering;
        private float _currentShaking;
        // 根據 _CentripetalAccelation來推算目標Steering
        private float _targetSteering;
        /// <summary>
        /// Smoothed value sent to the Lean float, eased each frame toward -1, 0 or 1.
        /// </summary>
        private float _targetLean;

        /// <summary>
        /// Copy of the centripetal acceleration taken during steering; only the OnGUI label reads
        /// it.
        /// </summary>
        private float _prevCentripetalAcc;
        private EventMonoBehavior _eventMonoBehav;
        private PlayerFocus _playerFocus;

        /// <summary>
        /// Keeps the attack position on across frames after an input-turn-disabled trigger event
        /// has been in range, until the Lean pedal state is entered; see UpdateAttackPosTillLean.
        /// </summary>
        private bool _attackPosUntillLean;
        /// <summary>
        /// Real time of the last hurt event for this player; UpdateHurt clears Hurt 0.5 s after it.
        /// </summary>
        private float _lastHurtTimeStamp;
        #endregion

        #region Encapsulation Properties
        /// <summary>
        /// Base layer state as captured by the last Update call, not queried live.
        /// </summary>
        public AnimatorStateInfo m_currentAnimState { get { return _currentState; } }
        #endregion

        #region Constructor
        public PlayerAnimation(BasePlayer player, Transform aliveAnimationRoot, Transform deadAnimation, 
                                SkinnedMeshRenderer[] aliveSkinMeshRenderers, EventMonoBehavior eventMonoBehaviour, PlayerFocus playerFocus)
        {
            _attackPosUntillLean = false;
            _playerFocus = playerFocus;
            _basePlayer = player;
            _playerAnimator = _basePlayer.m_PlayerAnimator;
            _driveTrainAnimation = _basePlayer.m_DriveTrainAnimation;
            _frontWheel = _basePlayer.m_FrontWheel;
            _rearWheel = _basePlayer.m_RearWheel;

            _eventMonoBehav = eventMonoBehaviour;
            // The death, jump, landing and hurt handlers compare the int payload with this
            // player's instance ID, so one shared event source can serve several riders.
            _eventMonoBehav.RegisterCallBackForIntEvent(Dead, Events.EMTBEventType.BIKE_DEAD);
            _eventMonoBehav.RegisterCallBackForIntEvent(Jump, Events.EMTBEventType.JUMP);
            _eventMonoBehav.RegisterCallBackForIntEvent(Landing, Events.EMTBEventType.BIKE_LAND);
            _eventMonoBehav.RegisterCallBackForIntEvent(OnHurt, Events.EMTBEventType.PLAYER_HURT);
            // PlayTrick's int payload is the trick number, not an instance ID, so CanPlayTrickAnim
            // keeps the trick to the Player, the one rider that plays tricks.
            _eventMonoBehav.RegisterCallBackForIntEvent(PlayTrick, Events.EMTBEventType.PLAY_TRICK);

            _prevPlayingTrickAnim = false;

            _transform = _basePlayer.transform;
            // Example: a 2 s clip gives 0.5 * 2 / 360, about 0.00278.
            _driveTrainRatio = 0.5f * _driveTrainAnimation.length / 360.0f;

            // hash parameters
            _driveTrainHash = Animator.StringToHash("DriveTrain");
            _fallBoolHash = Animator.StringToHash("Fall");
            _jumpBoolHash = Animator.StringToHash("Jump");

            // hash states
            _jumpStateHash = Animator.StringToHash("Base Layer.Jump");
            _fallStateHash = Animator.StringToHash("Base Layer.Fall");
            _landBoolHash = Animator.StringToHash("Land");
            _landStateHash = Animator.StringToHash("Base Layer.Land");
            _airborneStateHash = Animator.StringToHash("Base Layer.Airborne");
            _inAirBoolHash = Animator.StringToHash("InAir");
            _trickIntHash = Animator.StringToHash("PlayTrick");
            _trickIdleStateHash = Animator.StringToHash("TrickLayer.Idle");
            _normalPedalStateHash = Animator.StringToHash("PedalState.NormalPedal");
            _attackPositionBoolHash = Animator.StringToHash("AttackPosition");

            _duckBoolHash = Animator.StringToHash("Ducking");
            _standPedalBoolHash = Animator.StringToHash("StandPedal");
            _leanStateHash = Animator.StringToHash("PedalState.Lean");

            _leanFloatHash = Animator.StringToHash("Lean");
            _noLeanHash = Animator.StringToHash("NoLean");
            _steerHash = Animator.StringToHash("Steer");
            _resumeBoolHash = Animator.StringToHash("Resume");
            _noSteerBoolHash = Animator.StringToHash("NoSteer");
            _hurtHash = Animator.StringToHash("Hurt");

            // Steer stays at full weight; the shake weight set here is replaced every frame by
            // UpdateShaking.
            SetLayerWeight(ELayer.STEER, 1.0f);
            SetLayerWeight(ELayer.SHAKE, 1.0f);
        }
        #endregion

        #region Private functions
        private void SetLayerWeight(ELayer layer, float weight)
        {
            _playerAnimator.SetLayerWeight((int)layer, weight);
        }

        private void OnHurt(int playerInstanceID)
        {
            if (_basePlayer.GetInstanceID() == playerInstanceID)
            {
                _playerAnimator.SetBool(_hurtHash, true);
                // Real time is used, so the 0.5 s hurt window is unaffected by Time.timeScale.
                _lastHurtTimeStamp = Time.realtimeSinceStartup;
            }
        }        

        private void Dead(int playerInstanceID)
        {
            if (_basePlayer.GetInstanceID() == playerInstanceID)
                _playerAnimator.SetBool(_fallBoolHash, true);
        }

        private void Jump(int playerInstanceID)
        {
            if (_basePlayer.GetInstanceID() == playerInstanceID)
                _playerAnimator.SetBool(_jumpBoolHash, true);
        }

        private void Landing(int playerInstanceID)
        {
            if (playerInstanceID == _basePlayer.GetInstanceID())
                _playerAnimator.SetBool(_landBoolHash, true);
        }

        /// <summary>
        /// Uses the layer 3 state stored by the last Update, so it reflects the trick layer only as
        /// of that call.
        /// </summary>
        public bool IsPlayingTrickAnim()
        {
            return (_trickState.nameHash != _trickIdleStateHash);
        }

        /// <summary>
        /// Always true; PlayerBendState.m_canBending forwards this value.
        /// </summary>
        public bool m_canPlayDuckingAnim
        {
            get { return true; }
        }

        /// <summary>
        /// Only riders of the Player subtype play trick animations; for other BasePlayer types,
        /// PLAY_TRICK is ignored.
        /// </summary>
        public bool CanPlayTrickAnim()
        {
            return _basePlayer is Player;
        }

        private void PlayTrick(int trickNumber)
        {
            if (CanPlayTrickAnim())
            {
                // The trick number stays in the PlayTrick integer until
                // ResetTrickAnimatorParameter sees the trick layer leave idle.
                _playerAnimator.SetInteger(_trickIntHash, trickNumber);
            }
        }

        /// <summary>
        /// Treats PlayTrick as one-shot: once layer 3 leaves its idle state, the integer is zeroed
        /// so the trick does not restart. On the first frame back in idle after playing,
        /// TICK_ANIM_FINISHED is sent once. Example: idle (prev false), then trick state (trick 2
        /// reset to 0, prev true), then idle (event sent, prev false).
        /// </summary>
        private void ResetTrickAnimatorParameter(AnimatorStateInfo trickState)
        {
            bool isPlaying = IsPlayingTrickAnim();
            int number = _playerAnimator.GetInteger(_trickIntHash);

            if (isPlaying && number > 0)
            {
                _playerAnimator.SetInteger(_trickIntHash, 0);
            }

            if (!isPlaying && _prevPlayingTrickAnim)
            {
                _eventMonoBehav.SendEvent(Events.EMTBEventType.TICK_ANIM_FINISHED);
            }

            _prevPlayingTrickAnim = IsPlayingTrickAnim();
        }

        /// <summary>
        /// Clears each flag once the state it leads into is current, so Fall, Jump, Land and InAir
        /// behave as one-shot triggers raised by the event handlers. It runs before the Update*
        /// methods each frame, so values they set in the same frame are not cleared until the next
        /// call.
        /// </summary>
        private void ResetAnimatorParameter(AnimatorStateInfo currentState)
        {
            if (currentState.nameHash == _fallStateHash)
                _playerAnimator.SetBool(_fallBoolHash, false);

            if (currentState.nameHash == _jumpStateHash ||
                currentState.nameHash == _inAirBoolHash)
                _playerAnimator.SetBool(_jumpBoolHash, false);

            // Land is cleared once the Land state is reached.
            if (currentState.nameHash == _landStateHash)
                _playerAnimator.SetBool(_landBoolHash, false);

            if (currentState.nameHash == _airborneStateHash)
                _playerAnimator.SetBool(_inAirBoolHash, false);

            // Resume is kept only while in Fall; UpdateResume, called later in the same Update,
            // raises it when the player is moving again.
            if (currentState.nameHash != _fallStateHash)
                _playerAnimator.SetBool(_resumeBoolHash, false);
        }

        private void UpdateHurt()
        {
            // Example: a hurt at real time 10.0 keeps Hurt true until 10.5.
            if (_lastHurtTimeStamp + 0.5f <= Time.realtimeSinceStartup)
                _playerAnimator.SetBool(_hurtHash, false);
        }

        /// <summary>
        /// The target is the wheel spin in degrees per second for the forward component of world
        /// velocity: speed 5 along forward with radius 0.5 gives 10 rad/s, about 573 deg/s. It is
        /// halved while airborne, zero when not moving, and negative when rolling backwards. The
        /// current value eases toward it by 4·deltaTime; Mathf.Lerp clamps t, so at deltaTime of
        /// 0.25 or more it jumps straight to the target.
        /// </summary>
        private void UpdateAngularVelocity()
        {
            // according to player current velocity
            Vector3 worldV = _basePlayer.m_worldVelocity; 
            _tragetAngularVelocity = Mathf.Rad2Deg 
                                        * Vector3.Dot(worldV, _transform.forward) 
                                        / _basePlayer.m_wheelRadius;
            if (!_basePlayer.m_IsGrounded)
                _tragetAngularVelocity *= 0.5f;

            if (!_basePlayer.m_isMoving)
                _tragetAngularVelocity = 0.0f;

            // auto adjust angular velocity according to delta time.
            _currentAngularVelocity = Mathf.Lerp(_currentAngularVelocity, 
                                                 _tragetAngularVelocity, 
                                                 4.0f * Time.deltaTime);
        }

        /// <summary>
        /// Maps degrees per second to 0..1: with a 1 s clip, 720 deg/s gives 720 * (0.5/360) * 0.25
        /// = 0.25. Negative velocities clamp to 0.
        /// </summary>
        private float GetDriveTrain(float currentAngularVelocity)
        {
            return Mathf.Clamp01(currentAngularVelocity * _driveTrainRatio * 0.25f);
        }

        /// <summary>
        /// Shake reaches full weight at a drivetrain value of 0.3, since 0.3 * 3.333333 is about 1.
        /// Values under 0.01 snap to 0 so a nearly stopped bike does not shake, and values above 1
        /// are capped.
        /// </summary>
        private void UpdateShaking(float currentAngularVelocity)
        {
            float driveTrain = GetDriveTrain(currentAngularVelocity) * 3.333333f;
            if (driveTrain < 0.01f)
            {
                driveTrain = 0.0f;
            }
            else if (driveTrain > 1.0f)
            {
                driveTrain = 1.0f;
            }

            SetLayerWeight(ELayer.SHAKE, driveTrain);
        }

        private void UpdateWheelAndDriveTrain(float currentAngularVelocity)
        {
            // Both wheels turn about their local X axis by this frame's share of the smoothed
            // angular velocity. The DriveTrain float is 1.75 times the 0..1 drivetrain value, so
            // it ranges up to 1.75.
            float rotationStep = currentAngularVelocity * Time.deltaTime;
            _frontWheel.Rotate(new Vector3(rotationStep, 0.0f, 0.0f));
            _rearWheel.Rotate(new Vector3(rotationStep, 0.0f, 0.0f));
            _playerAnimator.SetFloat(_driveTrainHash, 1.75f * GetDriveTrain(currentAngularVelocity));
        }

        private void UpdateInAirAnimation(AnimatorStateInfo currentState)
        {
            // InAir mirrors the grounded flag every frame.
            if (!_basePlayer.m_IsGrounded)
                _playerAnimator.SetBool(_inAirBoolHash, true);
            else
                _playerAnimator.SetBool(_inAirBoolHash, false);
        }

        private void UpdateLandingAnimation(AnimatorStateInfo currentState)
        {
            if (currentState.nameHash != _airborneStateHash || !_basePlayer.m_IsGrounded)
            {
                if (currentState.nameHash == _jumpStateHash && _basePlayer.m_IsGrounded)
                {
                }
            }
        }

        /// <summary>
        /// A lean beyond ±10 degrees while turning eases _targetLean toward the opposite sign; for
        /// example, a lean of -15 eases it toward 1. Otherwise it eases to 0, and NoLean is set
        /// once it is within ±0.1. NoLean is cleared only in the two turning branches.
        /// </summary>
        private void UpdateLeanAndSteeringAnim(AnimatorStateInfo currentState)
        {
            // lean
            if (_basePlayer.m_CurrentLeanDegree < -10.0f && _basePlayer.m_IsTurning)
            {
                _targetLean = Mathf.Lerp(_targetLean, 1.0f, 4.0f * Time.deltaTime);
                _playerAnimator.SetBool(_noLeanHash, false);
            }
            else if (_basePlayer.m_CurrentLeanDegree > 10.0f && _basePlayer.m_IsTurning)
            {
                _targetLean = Mathf.Lerp(_targetLean, -1.0f, 4.0f * Time.deltaTime);
                _playerAnimator.SetBool(_noLeanHash, false);
            }
            else
            {
                _targetLean = Mathf.Lerp(_targetLean, 0.0f, 4.0f * Time.deltaTime);
                if (_targetLean >= -0.1f && _targetLean <= 0.1f)
                {
                    _playerAnimator.SetBool(_noLeanHash, true);
                }
            }

            // steering
            _prevCentripetalAcc = _basePlayer.m_CentripetalAccelation;

            _playerAnimator.SetFloat(_leanFloatHash, _targetLean);

            // Above 4 units of centripetal acceleration, steer follows the acceleration's sign and
            // shrinks as lean grows: a lean of 15 with a maximum of 30 gives 1 - 0.5² = 0.75.
            // Otherwise, a sideways offset move away from the road edge steers ±0.8.
            float centripetal = Mathf.Abs(_basePlayer.m_CentripetalAccelation);
            if (centripetal > 4.0f)
            {
                float leanStep = _basePlayer.m_CurrentLeanDegree / _basePlayer.m_MaxLeanDegree;
                _targetSteering = Mathf.Sign(_basePlayer.m_CentripetalAccelation) * (1.0f - leanStep * leanStep);
            }
            else if (_basePlayer.m_isMovingOffsetLeft && !_basePlayer.m_isAtRoadEdge)
            {
                _targetSteering = -0.8f;
            }
            else if (_basePlayer.m_isMovingOffsetRight && !_basePlayer.m_isAtRoadEdge)
            {
                _targetSteering = 0.8f;
            }
            else
            {
                _targetSteering = 0.0f;
            }

            // Steering is forced to 0 in any base layer state other than NormalPedal.
            if (_currentState.nameHash != _normalPedalStateHash) _targetSteering = 0.0f;

            // Needed because a lean more than about 1.41 times the maximum makes 1 - leanStep²
            // drop below -1.
            _targetSteering = Mathf.Clamp(_targetSteering, -1.0f, 1.0f);

            _currentSteering = Mathf.Lerp(_currentSteering, _targetSteering, 4.0f * Time.deltaTime);

            // Snapping within 0.01 lets the exact-equality test below become true, so NoSteer can
            // be set.
            if (Mathf.Abs(_currentSteering - _targetSteering) < 0.01f)
            {
                _currentSteering = _targetSteering;
            }

            if (_targetSteering == 0.0f && _currentSteering == _targetSteering)
            {
                _playerAnimator.SetBool(_noSteerBoolHash, true);
            }
            else
            {
                _playerAnimator.SetBool(_noSteerBoolHash, false);
            }

            _playerAnimator.SetFloat(_steerHash, _currentSteering);
        }

        private void UpdateResume(AnimatorStateInfo currentState)
        {
            if (_basePlayer.m_isMoving && currentState.nameHash == _fallStateHash)
                _playerAnimator.SetBool(_resumeBoolHash, true);
        }

        /// <summary>
        /// Compares the squared distance with the obstacle's own squared range, avoiding a square
        /// root; a null obstacle means none is focused.
        /// </summary>
        private bool IsObstacleInAttackRangPos(ObstacleInfo oi)
        {
            if (oi != null)
            {
                Vector3 diff = oi.m_position - _transform.position;
                return diff.sqrMagnitude <= oi.m_sqrPlayAttackPosRange;
            }
            return false;
        }

        /// <summary>
        /// Only two trigger types count: an input-turn-disabled event within 15 units (225 = 15²)
        /// or a trick event within 10 units (100 = 10²). The exact type comparison means subclasses
        /// of either do not match.
        /// </summary>
        private bool IsTriggerEventInAttackRangPos(Events.Trigger.TriggerEventBehaviour teb)
        {
            if (teb != null)
            {
                if (teb.GetType() == typeof(Events.Trigger.InputTurnSplineDisabledEvent) &&
                    (teb.m_position - _transform.position).sqrMagnitude <= 225.0f)
                {
                    return true;
                }
                else if (teb.GetType() == typeof(Events.Trigger.TrickEvent))
                {
                    Vector3 diff = teb.m_position - _transform.position;
                    return diff.sqrMagnitude <= 100.0f;
                }
            }
            return false;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the result is true when the current focus is
        /// an in-range input-turn-disabled event. It is also true when the flag was already set,
        /// the last focus was such an event and the base layer is not in the Lean state. The result
        /// is stored for the next frame.
        /// </summary>
        private bool UpdateAttackPosTillLean(AnimatorStateInfo currentState, 
                                             Events.Trigger.TriggerEventBehaviour focus, 
                                             Events.Trigger.TriggerEventBehaviour lastFocus)
        {
            _attackPosUntillLean = (IsTriggerEventInAttackRangPos(focus) && focus.GetType() == typeof(Events.Trigger.InputTurnSplineDisabledEvent)) ||
                                   (_attackPosUntillLean && lastFocus != null && lastFocus.GetType() == typeof(Events.Trigger.InputTurnSplineDisabledEvent)) && 
                                    currentState.nameHash != _leanStateHash;
            return _attackPosUntillLean;
        }

        /// <summary>
        /// AttackPosition is set when the carried-over flag holds, a focused obstacle is in range,
        /// or a focused trigger event is in range.
        /// </summary>
        private void UpdateAttackPosition(AnimatorStateInfo currentState)
        {
            bool attackPosUntilLean = UpdateAttackPosTillLean(currentState, _playerFocus.m_focusTriggerEvent, _playerFocus.m_lastFocusTriggerEvent);
            bool attackPosition = attackPosUntilLean ||
                                  IsObstacleInAttackRangPos(_playerFocus.m_focusAttackPosObstacle) ||
                                  IsTriggerEventInAttackRangPos(_playerFocus.m_focusTriggerEvent);
            _playerAnimator.SetBool(_attackPositionBoolHash, attackPosition);
        }

        /// <summary>
        /// Ducking mirrors the player's bending flag each frame.
        /// </summary>
        public void UpdateBend()
        {
            if (_basePlayer.m_IsBending)
                _playerAnimator.SetBool(_duckBoolHash, true);
            else
                _playerAnimator.SetBool(_duckBoolHash, false);
        }

        public void UpdateStandPedalAndLeanBack()
        {
            _playerAnimator.SetBool(_standPedalBoolHash, _basePlayer.m_climbHill);
        }

        #endregion

        #region Public function
        public void Update()
        {
            // update animator current state
            _currentState = _playerAnimator.GetCurrentAnimatorStateInfo(0);
            // Layer 3 is read as the trick layer; IsPlayingTrickAnim compares it with the
            // TrickLayer.Idle hash.
            _trickState = _playerAnimator.GetCurrentAnimatorStateInfo(3);

            UpdateHurt();

            // make sure the player comes back to pedaling state. 
            ResetAnimatorParameter(_currentState);
            ResetTrickAnimatorParameter(_trickState);

            // update angular velocity according to player current speed
            UpdateAngularVelocity();

            UpdateInAirAnimation(_currentState);
            UpdateLandingAnimation(_currentState);
            // Wheels and shake use the smoothed velocity from UpdateAngularVelocity, so that call
            // must come first.
            UpdateWheelAndDriveTrain(_currentAngularVelocity);
            UpdateShaking(_currentAngularVelocity);
            UpdateLeanAndSteeringAnim(_currentState);
            UpdateAttackPosition(_currentState);
            UpdateResume(_currentState);
            UpdateStandPedalAndLeanBack();
            UpdateBend();
        }
        
        /// <summary>
        /// Debug overlay that must be called from a MonoBehaviour's OnGUI, since GUILayout only
        /// works there. The Decrease/Increase text depends only on the sign of the stored
        /// centripetal value.
        /// </summary>
        public void OnGUI()
        {
            GUI.color = Color.magenta;
            GUILayout.Label(string.Format("Current Centripetal : {0}\nPrevious Centripetal : {1}\n Centripetal {2}", _basePlayer.m_CentripetalAccelation, _prevCentripetalAcc, _prevCentripetalAcc < 0 ? "Decrease" : "Increase"));
            GUI.color = Color.white;
        }
        #endregion
    }
}
