/*
 * Runs the player-controlled bike rider: it tracks energy, applies timed game effects, reacts to
 * obstacle collisions, steers sideways on the road spline, picks junction branches and plays trick
 * sequences. Awake creates the GameEffectManager. Start finds the GameManager, reads the bike
 * level from the local profile to size the energy pool, then builds the trick, death, side-step
 * and input-tracking helpers after base.Start. Each frame Update ticks those helpers and then the
 * base class. UpdateSpeed drains energy, and hitting zero kills the rider. Collisions are sorted
 * by their averaged contact normal into front, top or side hits, which hurt or kill according to
 * the obstacle's settings. Trick sequences are queued and chained through animation-finished
 * events.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Factory;
using Fenrivel.Level;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Events;
using Fenrivel.Events.Trigger;
using Fenrivel.Utility;
using Fenrivel.Trick;
using Fenrivel.Setting;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// Start reads the Rigidbody with GetComponent, and several handlers toggle its gravity, so the
	/// attribute guarantees one is present.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class Player : BasePlayer, IPlayerGameEffect, ITrickInformation
	{
		/// <summary>
		/// The declaration order matters: EnableSplineFollowingMode compares with &gt;=, so EST_ALL
		/// counts as at least EST_TURN_OBSTACLES.
		/// </summary>
		public enum ESafetyType
		{
			EST_NONE ,
			EST_TURN_OBSTACLES ,
			EST_ALL ,
		}
		public enum EJunstionSelection
		{
			NONE ,
			LEFT ,
			RIGHT ,
			FAIL ,
		}

		/// <summary>
		/// Landing lights the dirt smoke for 0.25 s. Turning refreshes it to 0.125 s on every
		/// qualifying frame, so the smoke lasts 0.125 s after the turn ends.
		/// </summary>
		private const float SMOKE_DIRT_JUMP_DURATION = 0.25f;
		private const float SMOKE_DIRT_TURN_DURATION = 0.125f;
		private const float ENERGY_CONSUME_RATE = 1.0f;
		/// <summary>
		/// Energy taken by each Hurt call, before the run-out check that decides between death and
		/// a pass-through grace effect.
		/// </summary>
		private const float HURT_ENERGY_CONSUME = 25.0f;
		private const float MINIMUM_SPEED_FOR_CAUSING_TURNING_SMOKE = 4.0f;
		/// <summary>
		/// Sideways speed as a fraction of road speed. At a road speed of 20, steering gives an
		/// offset speed of 5.
		/// </summary>
		private const float OFFSET_SPEED_RATIO_TO_FORWARD_SPEED = 0.25f;
		private const string PLAYER_COLLIDER_LAYER_STR = "PlayerCollider";
		private const string PLAYER_WHEEL_LAYER_STR = "WheelMeshCollider";
		private const string PLAYER_INVINCIBLE_STR = "InvinciblePlayer";
		
		public float m_invincibleDurationAfterDeath = 6.0f;
		/// <summary>
		/// Default height for the parameterless Jump. The bike controller receives it multiplied by
		/// _jumpMultiply.
		/// </summary>
		public const float JUMP_HEIGHT = 1.25f;
		public Trick.TrickInfo m_TrickInfoPrefab;
		public Transform m_DeadBodyTransform;
		public Animator m_DeadAnimator;
		public PlayerRagdoll m_playerRagDoll;

		public ParticleSystem m_frontWheelDirtSmoke;
		public ParticleSystem m_rearWheelDirtSmoke;

		public PlayerInvincibleRenderer m_invincibleRenderer;
		public PlayerMagnetRenderer m_magnetRenderer;
		public PlayerFastForwardRenderer m_fastForwardRenderer;
		public PlayerEnergyRenderer m_energyRenderer;
		
		public GameObject m_smashedDeadParticleEffectPrefab;
		public GameObject m_smashedHurtParticleEffectPrefab;
		public GameObject m_frontWheelHitParticleFXPrefab;
		public GameObject m_rearWheelHitParticleFXPrefab;
		ParticleSystem _frontWheelHitParticleFX;
		ParticleSystem _rearWheelHitParticleFX;

		/// <summary>
		/// Pending tricks from PlayTrickSequence. The front entry is played and removed each time
		/// an animation finishes.
		/// </summary>
		List<ETrick> _trickLeftToPlay = new List<ETrick>();
		Customization.CharacterCustomization _characterCustomization;
		Fenrivel.Customization.BikeCustomization _bikeCustomization;
		float _jumpMultiply;
		Trick.TrickManager _trickManager;
		GameManager _gameManager;
		PlayerDeadManager _deadManager;
		/// <summary>
		/// Seconds of smoke remaining. Zero means the smoke has been stopped.
		/// </summary>
		float _smokeExpireTime;
		Rigidbody _rigidBody;
		GameEffectManager _gameEffectManager;
		float _wheelRadius;
		/// <summary>
		/// Despite its name, this holds a lateral speed computed in SetSideWindSpeed. MoveOffSetX
		/// subtracts it from every steering request.
		/// </summary>
		float _sideWindSpeedRatio;

		private PlayerSideSteppingState _playerSideSteppingState;

		TutorialManager _tutorialManager;

		
		private PlayerInputResponseTracker _playerInputResponseTracker;

		public bool m_godMode = false;
		public int m_bikeLevel{ get; private set;}
		public Fenrivel.Customization.BikeCustomization m_bikeCustomization{get{return _bikeCustomization;}}

		/// <summary>
		/// Equal share of the sequence's remaining time. Each trick's bonus request sends 1 plus
		/// this value.
		/// </summary>
		private float _trickBonusTimeForEach;
		/// <summary>
		/// Finds the customization itself if Start has not done so yet. Returns the EUK_ENERGY
		/// value of the current bike level's upgrade entry, or PlayerEnergy.INITIAL_ENERGY when the
		/// list is null or empty or has no such element.
		/// </summary>
		public float GetBaseEnergy()
		{
			float baseEnergy = PlayerEnergy.INITIAL_ENERGY;

			if (_bikeCustomization == null)
				_bikeCustomization = gameObject.GetComponentInChildren(typeof(Fenrivel.Customization.BikeCustomization)) as Fenrivel.Customization.BikeCustomization;
			ObjectUpgradeInfo []upgradeInfoList = _bikeCustomization.GetObjectUpgradeInfoList();
			if( upgradeInfoList != null && upgradeInfoList.Length > 0)
			{
				ObjectUpgradeElement []upgradeElemList = upgradeInfoList[m_bikeLevel].m_objectUpgradeElements;
				for( int i = 0 ; i < upgradeElemList.Length ; ++i )
				{
					if( upgradeElemList[i].m_key == EUpgradeType.EUK_ENERGY)
					{
						baseEnergy = upgradeElemList[i].m_value;
						break;
					}
				}
			}
			return baseEnergy;
		}
		
		/// <summary>
		/// The first upgrade element at the current bike level that is not energy is treated as the
		/// bike's special skill. If the list is null or too short for m_bikeLevel, the outputs stay
		/// EUK_INVALID and 0. Uses _bikeCustomization without a lookup, so Start or GetBaseEnergy
		/// must have set it.
		/// </summary>
		public void GetBikeSpecialSkill(out EUpgradeType upgradeType , out float value )
		{
			upgradeType = EUpgradeType.EUK_INVALID;
			value = 0.0f;
			ObjectUpgradeInfo []upgradeInfoList = _bikeCustomization.GetObjectUpgradeInfoList();
			if( upgradeInfoList != null && upgradeInfoList.Length > m_bikeLevel)
			{
				ObjectUpgradeElement []upgradeElemList = upgradeInfoList[m_bikeLevel].m_objectUpgradeElements;
				for( int i = 0 ; i < upgradeElemList.Length ; ++i )
				{
					if( upgradeElemList[i].m_key != EUpgradeType.EUK_ENERGY)
					{
						upgradeType = upgradeElemList[i].m_key;
						value = upgradeElemList[i].m_value;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// With the EUK_TIRELESS skill the value is a percentage reduction. A value of 20 gives 1 ×
		/// (1 − 0.2) = 0.8. Any other skill leaves the rate at 1.
		/// </summary>
		private float _energyConsumeRate
		{
			get
			{
				EUpgradeType upgradeType = EUpgradeType.EUK_INVALID;
				float value = 0.0f;
				GetBikeSpecialSkill(out upgradeType,out value);
				if (  upgradeType == EUpgradeType.EUK_TIRELESS )
				{
					return ENERGY_CONSUME_RATE *(1 - value * 0.01f);
				}
				return ENERGY_CONSUME_RATE;
			}
		}
		
		public bool m_IsPlayingDeadAnim {
			get { return _deadManager.m_IsPlayingDeadAnim; }
		}
		public bool m_enableResumeOnSpline {
			get { return _bikeController.m_enableResumeOnSpline; }
			set { _bikeController.m_enableResumeOnSpline = value; }
		}
		
		public int m_currentStartIndexOnSpline {
			get { return _bikeController.m_currentStartIndexOnSpline; }
		}
		
		/// <summary>
		/// One past the start index that the bike controller reports.
		/// </summary>
		public int m_currentIndexOnSpline {
			get { return _bikeController.m_currentStartIndexOnSpline + 1; }
		}
		
		public BlockInfo.EBlockType m_currentBlockType {
			get { return _bikeController.m_currentBlockType; }
		}
		public EDifficultyScore m_currentBlockDifficultyScore {
			get { return _bikeController.m_currentBlockDifficultyScore; }
		}
		public float m_HeightFromGround {
			get { return _bikeController.m_HeightFromGround; }
		}
		
		public float m_OffsetSplineXRatio {
			get { return _bikeController.m_OffsetXRatio; }
		}
		
		public float m_MaxOffsetSplineX {
			get { return _bikeController.m_MaxOffSetX; }
		}
		
		public float m_OffsetSplineX {
			get { return _bikeController.m_OffsetX; }
		}

		public Quaternion m_lookAtRoation
		{
			get {
				return _rigidBody.rotation;
			}
		}
		public Vector3 m_CurrentRoadTangent
		{
			get {
				return _bikeController.m_CurrentSplineTangent;
			}
		}
		
		public Vector3 m_roadCenterPos
		{
			get {
				return _bikeController.m_roadCenterPos;
			}
		}
		
		public Vector3 m_position{
			get { return _bikeController.m_position; }
		}
		
		/// <summary>
		/// With the EUK_TRICK_TIME skill the value is a percentage extension of TRICK_TIME_BASE. A
		/// value of 50 gives 1.5 × the base.
		/// </summary>
		public float m_trickDurationMax {
			get 
			{
				EUpgradeType upgradeType = EUpgradeType.EUK_INVALID;
				float value = 0.0f;
				GetBikeSpecialSkill(out upgradeType,out value);
				if (  upgradeType == EUpgradeType.EUK_TRICK_TIME )
				{
					return PlayerProgressionInfo.TRICK_TIME_BASE * (1+value * 0.01f);
				}
				return PlayerProgressionInfo.TRICK_TIME_BASE;
			}
		}
		
		/// <summary>
		/// Fast forward or fast start wins over pass-through, so a rider with both reports EST_ALL.
		/// </summary>
		public ESafetyType m_safetyType {
			get {
				if(m_IsFastForward || m_IsFastStart)
				{
					return ESafetyType.EST_ALL;
				}
				if(m_IsPassThrough)
				{
					return ESafetyType.EST_TURN_OBSTACLES;
				}
				else
				{
					return ESafetyType.EST_NONE;
				}
			}
		}
		
		public void AddEnergy(float energyValue)
		{
			_playerEnergy.AddEnergy( energyValue );
		}
		
		public bool ShouldEnableHelperBox()
		{
			return m_IsFastStart || m_IsFastForward;
		}
		
		public bool m_IsFastForward
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(EGameEffectType.FAST_FORWARD);
			}
		}
		public bool m_IsPassThrough
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(EGameEffectType.PASS_THROUGH);
			}
		}
		
		PlayerEnergy _playerEnergy;
		public PlayerEnergy m_playerEnergy{get{return _playerEnergy ;}}
		
		public bool m_IsInvincible
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(EGameEffectType.INVINCIBLE);
			}
		}
		
		public bool m_IsFastStart
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(EGameEffectType.FAST_START);
			}
		}
		public bool m_HasCoinMagnet
		{
			get
			{
				return _gameEffectManager.HaveGameEffect(EGameEffectType.COIN_MAGNET);
			}
		}
		
		/// <summary>
		/// The out call overwrites the initial 1 with the skill manager's multiplier. The larger of
		/// that and the game effects' maximum wins: skill 2 and effect 3 give 3.
		/// </summary>
		public int m_coinCollectedMultiply
		{
			get {
				int noItemMultiply = 1;
				ISkillManager skillManager = _gameManager.m_skillManager;
				Dictionary<Items.ItemCoin.ENutCoinType,int> dcMultiplyMapForEachCoin = new Dictionary<Items.ItemCoin.ENutCoinType, int>();
				skillManager.GetCoinSkillInfo (out noItemMultiply, dcMultiplyMapForEachCoin);
				int gameEffectMultiply = _gameEffectManager.GetMaxCoinCollectedMultiply ();
				if( gameEffectMultiply > noItemMultiply )
				{
					noItemMultiply = gameEffectMultiply;
				}
				return noItemMultiply;
			}
		}

		/// <summary>
		/// Explicit interface member that reads and writes the inherited m_SpeedModifier, which
		/// Start initialises to 1.
		/// </summary>
		float IPlayerGameEffect.m_SpeedModifier
		{
			get { return m_SpeedModifier; }
			set { m_SpeedModifier = value; }
		}
		
		/// <summary>
		/// Creating the effect manager here lets the effect-query properties and Reset work before
		/// Start. The wheel radius is half the height of the front wheel renderer's bounds.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			

			_stillInTurningLeftEvent = false;
			m_HeightCanPlayTrick = 3.0f;
			_tutorialDistance = 0;
			_jumpMultiply = 1.0f;
			
			m_wheelRadius = m_FrontWheel.GetComponent<Renderer>().bounds.extents.y;
			
			
			_gameEffectManager = new GameEffectManager(this);
			
			
		}
		
	
		/// <summary>
		/// Bike level must be read before the energy pool is built, because GetBaseEnergy indexes
		/// the upgrade list by m_bikeLevel. The trick, death, side-step and input-tracking helpers
		/// are created after base.Start and receive fields inherited from BasePlayer.
		/// </summary>
		protected override void Start ()
		{
			_smokeExpireTime = 0;
			_rigidBody = GetComponent<Rigidbody>();
			
			
			// This needs an object tagged GameManager in the scene. Without one, the next line
			// dereferences null.
			GameObject gameManagerObj = GameObject.FindWithTag("GameManager");
			_gameManager = gameManagerObj.GetComponent(typeof(GameManager)) as GameManager;
			
			_bikeCustomization = gameObject.GetComponentInChildren(typeof(Fenrivel.Customization.BikeCustomization)) as Fenrivel.Customization.BikeCustomization;
			_characterCustomization = gameObject.GetComponentInChildren(typeof(Fenrivel.Customization.CharacterCustomization)) as Fenrivel.Customization.CharacterCustomization;
			Profile.PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			m_bikeLevel = profile.GetBikeLevel (_bikeCustomization.GetBikeLevelKey());
			// Starting energy is the game manager's extra energy plus the bike's base energy: 10 +
			// 100 gives 110.
			_playerEnergy = new PlayerEnergy (_gameManager.m_extraEnergy + GetBaseEnergy());
			_playerEnergy.m_godMode = m_godMode;
			
			base.Start ();
			
			_trickManager = new TrickManager( _gameManager, this, _playerAnimation , this );			
			
			m_SpeedModifier = 1.0f;

			// Hooks the trick, jump and tutorial events that drive the handlers further down.
			RegisterCallBackForEvent (OnBeginTrickEvent, EMTBEventType.BEGIN_TRICK_EVENT);
			RegisterCallBackForEvent (OnTrickInputActivatedEvent, EMTBEventType.TRICK_INPUT_ACTIVATED);
			RegisterCallBackForEvent (OnToTryEndTrickEvent, EMTBEventType.TRICK_EVENT_TRY_TO_END);
			RegisterCallBackForEvent (OnFailedTrickEvent, EMTBEventType.TRICK_EVENT_FAILED);
			RegisterCallBackForEvent (OnTutorialEnd , EMTBEventType.TURTORIAL_SUCCESSFUL);
			RegisterCallBackForEvent (OnJumpEvent, EMTBEventType.JUMP_EVENT );
			RegisterCallBackForEvent (OnTrickSuccess, EMTBEventType.TRICK_EVENT_SUCCESS );
			RegisterCallBackForEvent (OnTrickAnimFinishedPlay, EMTBEventType.TICK_ANIM_FINISHED );

			
			_deadManager = new PlayerDeadManager( m_AliveRootTransform , m_DeadRootTransform , m_characterAliveSkinedMeshRenderers , m_DeadBodyTransform , m_cachTransform ,
				m_DeadAnimator , m_playerRagDoll , this , _bikeController );
			
			_playerSideSteppingState = new PlayerSideSteppingState(_bikeController);
			
			
			_playerInputResponseTracker = new PlayerInputResponseTracker( this , _playerFocus , _deadManager , _gameManager , m_PlayerCollider.radius );
		
			_disableJump = false;
		}
		
		/// <summary>
		/// Broadcasts the turn direction from the sign of the target offset speed each frame, then
		/// clears that target unless a side-step is running. Steering therefore has to be re-sent
		/// through MoveOffSetX every frame, or the bike stops drifting sideways.
		/// </summary>
		private void UpdateOffSetEvent()
		{
			if( _bikeController.m_TargetOffSetSpeed > 0 )
			{
				SendEvent( EMTBEventType.TURN_RIGHT );
			}
			else if( _bikeController.m_TargetOffSetSpeed < 0 )
			{
				SendEvent( EMTBEventType.TURN_LEFT );
			}
			else{
				SendEvent( EMTBEventType.TURN_NONE );
			}
			if( !_playerSideSteppingState.m_isStepping )
			{
				_bikeController.m_TargetOffSetSpeed = (0);
			}
		}
		
		void OnDrawGizmos()
		{
			if( _gameManager != null )
			{
				_gameEffectManager.DrawGizmos();
			}
		}
		
		/// <summary>
		/// Only the authoritative player drains energy. It drains while moving and also while dead,
		/// and emptying it while alive kills the rider with the run-out animation.
		/// </summary>
		protected override void UpdateSpeed()
		{
			base.UpdateSpeed ();
			
			if( m_isAuthPlayer )
			{
				if( m_isMoving || m_isDead )
				{
					_playerEnergy.Update();
				}
				if( !m_isDead && _playerEnergy.IsRunOutOfEnergy() )
				{
					Dead( EDeadAnimation.RUN_OUT_OF_ENERGY );
				}
			}
		}
		
		/// <summary>
		/// Tricks update before the offset event and death state, and the effects tick last before
		/// base.Update.
		/// </summary>
		protected override void Update ()
		{	
			_playerFocus.Update();
			
			_trickManager.Update();
			UpdateOffSetEvent();
			_deadManager.Update();

			UpdateSmokeEffect();

			_gameEffectManager.Update();
			
			base.Update ();
		}
		
		/// <summary>
		/// Example: at speed 5 with a lean of 20 degrees on a dirt-capable surface, the smoke
		/// starts if it was off and the timer resets to 0.125 s. Once those conditions fail, the
		/// timer counts down by the frame time and stops the smoke at zero.
		/// </summary>
		void UpdateSmokeEffect()
		{
			if( m_Speed >= MINIMUM_SPEED_FOR_CAUSING_TURNING_SMOKE && Mathf.Abs( m_CurrentLeanDegree ) > 15 && ColliderInfo.CanCauseDirtSmoke( m_currentSurface ))
			{
				if( _smokeExpireTime <= 0)
				{
					SetSmokeEffectTurnOn( true );
				}
				_smokeExpireTime = SMOKE_DIRT_TURN_DURATION;
			}
			if( _smokeExpireTime > 0 )
			{
				_smokeExpireTime -= Time.deltaTime;
				if( _smokeExpireTime <= 0 )
				{
					SetSmokeEffectTurnOn( false );
					_smokeExpireTime = 0;
				}
			}
		}
		
		/// <summary>
		/// Turning on re-checks the current surface. On a surface that cannot raise dirt, an
		/// on-request stops the smoke instead.
		/// </summary>
		void SetSmokeEffectTurnOn(bool turnOn )
		{
			if( turnOn && ColliderInfo.CanCauseDirtSmoke( m_currentSurface ) )
			{
				m_rearWheelDirtSmoke.Play();
				m_frontWheelDirtSmoke.Play();
			}
			else{
				m_rearWheelDirtSmoke.Stop();
				m_frontWheelDirtSmoke.Stop();
			}
		}
		
		void OnCollisionExit(Collision collisionInfo)
		{
			_bikeController.OnCollisionExit(collisionInfo);
		}
		
		/// <summary>
		/// Walks up from the given transform, starting with the transform itself, to the nearest
		/// object carrying BlockInfo, and returns that object's name for analytics.
		/// </summary>
		private string GetBlockName( Transform t)
		{
			Transform parent = t;
			while( parent.GetComponent( typeof( BlockInfo ) ) == null )
			{
				parent = parent.parent;
			}
			return parent.name;
		}
		/// <summary>
		/// The bike controller sees every collision first. Only layers in the level's obstacle mask
		/// go further: layer 9 tests bit 1 &lt;&lt; 9 = 512 of the mask.
		/// </summary>
		void OnCollisionEnter(Collision collisionInfo)
		{
			_bikeController.OnCollisionEnter(collisionInfo);
			
			if( (1 << collisionInfo.collider.gameObject.layer & (int)m_levelInfo.m_obstacleMask ) > 0 )
			{
				GameObject obstacle = collisionInfo.gameObject;
				
				// The ObstacleInfo may sit on the hit object or on any ancestor, so the search
				// climbs parents until it finds one or runs out.
				ObstacleInfo obstacleInfo = obstacle.GetComponent( typeof(ObstacleInfo )) as ObstacleInfo;
				Transform parent = obstacle.transform.parent;
				while ( obstacleInfo == null && parent != null )
				{
					obstacleInfo = parent.GetComponent( typeof( ObstacleInfo )) as ObstacleInfo;
					parent = parent.parent;
				}

				// An invincible rider smashes destroyable obstacles and returns early, with no
				// damage and no analytics.
				if( m_IsInvincible && obstacleInfo.m_destroyable )
				{
					obstacleInfo.OnSmash();
					return;
				}

				if( !m_isDead )
				{
					// Averages all contact points and normals, so the hit is judged by one mean
					// direction.
					Vector3 avgContactNormal = Vector3.zero;
					Vector3 avgContactPoint = Vector3.zero;
					int contactCount = collisionInfo.contacts.Length;
					foreach( ContactPoint point in collisionInfo.contacts )
					{
						avgContactPoint += point.point;
						avgContactNormal += point.normal;
					}
					avgContactNormal /= contactCount;
					avgContactPoint /= contactCount;
					
					// Example: normal (0,0,−1) against forward (0,0,1) gives a dot product of −1,
					// a front hit. With step-on-top allowed and y > 0.5, the front threshold drops
					// to −0.373. Normal (1,0.2,0) gives 0 with a low y, which is a side hit.
					float normalForward = Vector3.Dot( avgContactNormal , m_cachTransform.forward );
					bool hitTop = avgContactNormal.y > 0.5f;
					bool hitFront = normalForward < (-0.173f  - ( (obstacleInfo.m_allowStepOnTop && hitTop)? 0.2f : 0.0f) );
					bool hitSide = !hitTop && ( normalForward >= (-0.173f ) &&
					                           normalForward <= (0.173f ) );
					
					// Hurt drains energy first, so the following check can turn a hurt into a
					// death when energy runs out.
					if( hitFront )
					{
						if( obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_HURT )
						{
							Hurt( collisionInfo );
						}
						if( _playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_DIE )
						{
							Dead( avgContactNormal * 4.5f , avgContactPoint , obstacleInfo.transform.position , collisionInfo.collider ,obstacleInfo.m_DeadAnimationWhenCollide );
						}
					}
					else if( !obstacleInfo.m_allowStepOnTop && hitTop )
					{
						if( obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_HURT )
						{
							Hurt( collisionInfo );
						}
						if( _playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_DIE )
						{
							Dead( obstacleInfo.m_DeadAnimationWhenCollide );
						}
					}
					else if(!obstacleInfo.m_allowCollideOnTheSide &&  hitSide)
					{
						if( obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_HURT )
						{
							Hurt( collisionInfo );
						}
						
						if(_playerEnergy.IsRunOutOfEnergy() || obstacleInfo.m_collideResult == ObstacleInfo.ECollideResult.ECR_DIE)
						{
							Dead( avgContactNormal * 4.5f , avgContactPoint, obstacleInfo.transform.position,collisionInfo.collider, obstacleInfo.m_DeadAnimationWhenCollide );
						}
					}
					// Logs which road block the wheels last touched, the input type and the
					// obstacle's die reason.
					InputSetting inputSetting = ApplicationFactory.GetInputSetting();

					string collideBlockName = "None";
					if( _bikeController.m_lastSurfaceCollider != null)
					{
						collideBlockName = GetBlockName( _bikeController.m_lastSurfaceCollider.transform );
					}
					GA_Design.NewEvent (string.Format("Collide:{0}:{1}:{2}",collideBlockName,
					                                   inputSetting.m_inputType,obstacleInfo.m_dieReason
					                                   ));
					
					// m_isDead reflects any Dead call above, so the death event and the smashed
					// effect fire only when this collision killed the rider.
					if( m_isDead )
					{
						GA_Design.NewEvent (string.Format("Dead:Stage{0}",_gameManager.m_gameLevelIndex));
						PlayCollideParticleEffect( m_smashedDeadParticleEffectPrefab , collisionInfo );
					}
					
				}
			}
		}
		
		/// <summary>
		/// Spawns the effect at the first contact point and destroys it after the particle system's
		/// duration, or after 1 s when the prefab has no ParticleSystem.
		/// </summary>
		void PlayCollideParticleEffect( GameObject particleEffectPrefab , Collision collisionInfo )
		{
			if( particleEffectPrefab != null )
			{
				GameObject particleEffectObject = Instantiate( particleEffectPrefab ) as GameObject;
				if( collisionInfo.contacts.Length > 0 )
				{
					particleEffectObject.transform.position = collisionInfo.contacts[0].point;
				}
				ParticleSystem particleSystem = particleEffectObject.GetComponent( typeof(ParticleSystem)) as ParticleSystem;
				if( particleSystem )
				{
					Destroy( particleEffectObject , particleSystem.duration );
				}
				else{
					Destroy( particleEffectObject , 1.0f );
				}
			}
		}
		
		private float _bonusDistance;
		private float _tutorialDistance;
		public void AddBonusDistance( float distance )
		{
			_bonusDistance += distance;
		}
		
		/// <summary>
		/// Example: road distance 480 plus bonus 20 gives 500. After a tutorial that ended at 300,
		/// this returns 200.
		/// </summary>
		public float m_totalDistanceExcludeTutorialDistance { get { return m_totalDistance - _tutorialDistance ; } }
		public float m_totalDistance { get { return _bikeController.m_totalRoadDistance + _bonusDistance ; } }
		
		/// <summary>
		/// While a tutorial plays, its distance keeps following the road distance, so the distance
		/// that excludes the tutorial counts only from where the tutorial ended.
		/// </summary>
		protected override void LateUpdate ()
		{
			base.LateUpdate ();
			_gameEffectManager.LateUpdate();

			if( _tutorialManager != null && _tutorialManager.m_isPlayingTutorial)
			{
				_tutorialDistance = _bikeController.m_totalRoadDistance ;
			}
		}
		
		public Customization.EModelGender m_gender {get { return _characterCustomization.m_currentGender; }}
		public float m_HeightCanPlayTrick {
			get;
			set;
		}
		private bool _stillInTurningLeftEvent;
		public bool m_stillInTurningLeftEvent {get{return _stillInTurningLeftEvent;}}
		/// <summary>
		/// Under pass-through or fast modes, requests to disable spline following are ignored.
		/// Enabling always goes through. The left-turn flag is recorded before the controller is
		/// switched.
		/// </summary>
		public void EnableSplineFollowingMode( bool enabled , InputTurnSplineDisabledEvent.ETurnType turningType ) 
		{
			if( m_safetyType >= ESafetyType.EST_TURN_OBSTACLES && !enabled)
			{
				return ;
			}
			if( turningType == InputTurnSplineDisabledEvent.ETurnType.LEFT)
			{
				_stillInTurningLeftEvent = true;
			}
			else
			{
				_stillInTurningLeftEvent = false;
			}
			_bikeController.EnableSplineFollowingMode( enabled );
		}
		
		/// <summary>
		/// Each helper is null-checked because Reset may run before Start has built them. Energy is
		/// refilled and both distance counters are cleared.
		/// </summary>
		public void Reset()
		{
			if( _deadManager != null)
			{
				_deadManager.Reset();
			}
			if( _bikeController != null)
			{
				_bikeController.Reset();
			}
			if( _gameEffectManager != null)
			{
				_gameEffectManager.Reset();
			}
			if( _playerFocus != null)
			{
				_playerFocus.Reset();
			}
			if( _playerInputResponseTracker != null)
			{
				_playerInputResponseTracker.Reset();
			}
			if( _playerEnergy != null)
			{
				_playerEnergy.RefillFullEnergy();
			}
			_bonusDistance = 0.0f;
			_tutorialDistance = 0.0f;
		}
		
		/// <summary>
		/// Re-enables spline following with INVALID, which clears the left-turn flag.
		/// </summary>
		public void Revive()
		{
			_playerEnergy.OnRevived();
			_deadManager.Revive();
			EnableSplineFollowingMode( true , InputTurnSplineDisabledEvent.ETurnType.INVALID );
		}
		
		/// <summary>
		/// During a tutorial, energy drains at half the bike's rate until OnTutorialEnd restores
		/// the full rate. SetTutorialManager must have been called first.
		/// </summary>
		public override void StartOnRoad(RoadSpline roadSpline, float splineSpeed, float startOffset = 0)
		{
			base.StartOnRoad(roadSpline,splineSpeed,startOffset);
			if( _tutorialManager.m_isPlayingTutorial)
			{
				_playerEnergy.SetConsumeRatio(_energyConsumeRate * 0.5f);
			}
			else{
				_playerEnergy.SetConsumeRatio(_energyConsumeRate);
			}
		}
		
		public void SetTutorialManager( TutorialManager tutorialManager)
		{
			_tutorialManager = tutorialManager;
		}
		/// <summary>
		/// Does nothing if the death manager already counts the rider as dead. Otherwise it empties
		/// energy, drops base speed to 0.1, resets the jump multiplier, removes every game effect
		/// and turns gravity back on. This overload passes impact data to the death manager.
		/// </summary>
		public void Dead(Vector3 impactForce , Vector3 impactPoint , Vector3 colliderPos , Collider collider, EDeadAnimation deadAnimationType)
		{
			if( _deadManager.m_IsDead )
				return ;
			
			_playerEnergy.EmptyEnergy();
			
			m_BaseSpeed = 0.1f;
			
			_jumpMultiply = 1.0f;
			_deadManager.Dead( impactForce , impactPoint , colliderPos , collider , deadAnimationType );
			_gameEffectManager.DeapplyAllGameEffects();
			this.GetComponent<Rigidbody>().useGravity = true;

			_stillInTurningLeftEvent = false;
		}
		
		/// <summary>
		/// Animation-only death, used by energy run-out and top hits. Side effects match the impact
		/// overload.
		/// </summary>
		public void Dead( EDeadAnimation deadAnimationType)
		{
			if( _deadManager.m_IsDead )
				return ;
			
			_playerEnergy.EmptyEnergy();
			
			m_BaseSpeed = 0.1f;
			
			_jumpMultiply = 1.0f;
			this.GetComponent<Rigidbody>().useGravity = true;
			_deadManager.Dead ( deadAnimationType );
			_gameEffectManager.DeapplyAllGameEffects();

			_stillInTurningLeftEvent = false;

		}

		/// <summary>
		/// Plays the hurt effect and takes 25 energy. If the rider survives, it re-enables spline
		/// following with the left-turn flag when it was off, then applies a pass-through effect.
		/// </summary>
		void Hurt(Collision collisionInfo)
		{
			PlayCollideParticleEffect( m_smashedHurtParticleEffectPrefab , collisionInfo );
			_playerEnergy.ConsumeEnergy(HURT_ENERGY_CONSUME);
			
			SendEvent( EMTBEventType.CAMERA_HEAVY_SHAKE_REQUEST );
			SendEvent( EMTBEventType.PLAYER_HURT , GetInstanceID() );
			if( !_playerEnergy.IsRunOutOfEnergy())
			{
				PassThroughEffect passThroughEffect = new PassThroughEffect( m_PlayerCollider, m_FrontWheelCollider , m_RearWheelCollider , m_fastForwardRenderer, 1 , null , this );
				if( !_bikeController.m_splineFollowingEnabled )
				{
					_bikeController.EnableSplineFollowingMode( true );
					EnableSplineFollowingMode( true, InputTurnSplineDisabledEvent.ETurnType.LEFT );
				}
				ApplyGameEffect(passThroughEffect);
			}
		}



		/// <summary>
		/// The remaining effect methods forward to the manager created in Awake.
		/// </summary>
		public bool ApplyGameEffect( GameEffectBase gameEffect )
		{
			return _gameEffectManager.ApplyGameEffect(gameEffect , gameObject );
		}
		
		public bool RefreshExistEffect( EGameEffectType type )
		{
			return _gameEffectManager.RefreshExistEffect(type);
		}
		
		public void DeapplyGameEffect( EGameEffectType type )
		{
			_gameEffectManager.DeapplyGameEffect(type);
		}
		
		public void DeapplyOneNegativeEffect()
		{
			_gameEffectManager.DeapplyFirstOccurenceNegativeEffect();
		}
		
		public bool CanApplyGameEffect( GameEffectBase gameEffect )
		{
			return gameEffect.CanApply( this , _gameEffectManager );
		}
		
		
		public void SetNextRoad( RoadSpline nextRoad )
		{
			_bikeController.SetNextRoad( nextRoad );
		}
		
		public void SwapRoad( RoadSpline nextRoad  )
		{
			_bikeController.SwapRoad( nextRoad );
		}
		
		/// <summary>
		/// The wind speed is fixed when this is called: ratio 0.5 at road speed 20 gives 0.5 × 20 ×
		/// 0.25 = 2.5. It does not follow later speed changes.
		/// </summary>
		public void SetSideWindSpeed( float ratio )
		{
			_sideWindSpeedRatio = ratio * _bikeController.m_RoadSpeed * OFFSET_SPEED_RATIO_TO_FORWARD_SPEED;
		}
		
		/// <summary>
		/// Example at road speed 20 with wind 2.5: LEFT gives −5 − 2.5 = −7.5 and RIGHT gives 5 −
		/// 2.5 = 2.5.
		/// </summary>
		public void MoveOffSetX( EOffSetX direction )
		{
			float offsetSpeed = 0.0f;
			if( direction == EOffSetX.LEFT )
			{
				offsetSpeed = -Mathf.Abs(_bikeController.m_RoadSpeed * OFFSET_SPEED_RATIO_TO_FORWARD_SPEED);
			}
			else if( direction == EOffSetX.RIGHT)
			{
				offsetSpeed = Mathf.Abs(_bikeController.m_RoadSpeed * OFFSET_SPEED_RATIO_TO_FORWARD_SPEED);
			}
			else if( direction == EOffSetX.NONE )
			{
				offsetSpeed = 0.0f;
			}
			// Side wind is subtracted from the steering speed, so with NONE the wind alone still
			// pushes the rider.
			MoveOffSetX( offsetSpeed - _sideWindSpeedRatio );
		}
		
		/// <summary>
		/// Ignored while a side-step is in progress, so steering cannot override it.
		/// </summary>
		public void MoveOffSetX( float offsetSpeed )
		{
			if( !_playerSideSteppingState.m_isStepping )
			{
				_bikeController.m_TargetOffSetSpeed = offsetSpeed ;
			}
		}
		
		public void SideStepping( ESideStepDir dir )
		{
			_playerSideSteppingState.SideStep(dir);
		}
		
		public void SideStepping( float targetOffset )
		{
			_playerSideSteppingState.SideStep(targetOffset);
		}
		public void Jump( )
		{
			Jump (JUMP_HEIGHT);
		}
		
		/// <summary>
		/// Refused unless m_CanJump allows it. Input-response tracking starts before the controller
		/// jumps with the scaled height.
		/// </summary>
		public void Jump( float height )
		{
			if( !m_CanJump )
				return ;
			
			_playerInputResponseTracker.StartTracking( EInputTrackType.JUMP );
			
			_bikeController.Jump( _jumpMultiply * height );
			
			SendEvent( EMTBEventType.JUMP , GetInstanceID() );
		}
		
		/// <summary>
		/// Starts a duck only when the bending state allows it, tracking the input response the
		/// same way as a jump.
		/// </summary>
		public void Bend()
		{
			if( !_playerBendingState.m_canBending )
				return ;
			
			_playerInputResponseTracker.StartTracking( EInputTrackType.DUCK );
			
			_playerBendingState.StartBend();
		}
		
		public void EndBend()
		{
			_playerBendingState.EndBend ();
		}
		
		/// <summary>
		/// NONE sends nothing. FAIL under fast modes picks a side by offset ratio beyond ±0.1, or
		/// by coin flip near the centre. Otherwise FAIL disables spline following and sends LEFT.
		/// </summary>
		public void SelectJunction( EJunstionSelection junctionSelect )
		{
			switch( junctionSelect )
			{
				case EJunstionSelection.LEFT:
					SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
					break;
				case EJunstionSelection.RIGHT:
					SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
					break;
				case EJunstionSelection.FAIL:
					{

						if( m_IsFastForward || m_IsFastStart )
						{
							if( m_OffsetSplineXRatio > 0.1f)
							{
								SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
							}
							else if( m_OffsetSplineXRatio < -0.1f)
							{
								SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
							}
							else{
								if( UnityEngine.Random.value > 0.5f )
								{
									SendEvent(EMTBEventType.JUNCTION_SELECT_RIGHT);
								}
								else{
									SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
								}
							}
						}
						else{
							EnableSplineFollowingMode( false ,InputTurnSplineDisabledEvent.ETurnType.INVALID);
							SendEvent(EMTBEventType.JUNCTION_SELECT_LEFT);
						}
					}
					break;
			}
		}
		
		public void GetNextAvailableTrick(out System.Collections.Generic.List<Fenrivel.Trick.ETrick> availableTrick )
		{
			_trickManager.GetNextAvailableTrick( out availableTrick);
		}
		
		/// <summary>
		/// Returns the out flag that the trick manager sets.
		/// </summary>
		public bool CanPlayTrick( Trick.ETrick trickType )
		{
			bool tryPlayTrick = false;
			_trickManager.CanPlayTrick( trickType , out tryPlayTrick );
			return tryPlayTrick;
		}
		
		/// <summary>
		/// Copies the list and splits the remaining time evenly: 3 tricks with 6 s gives 2 s each,
		/// so each bonus request carries 3. Then it plays the first trick.
		/// </summary>
		public void PlayTrickSequence(List<ETrick> trickList , float timeLeft)
		{
			_trickLeftToPlay.Clear();
			for (int i = 0; i < trickList.Count; ++i)
				_trickLeftToPlay.Add (trickList [i]);

			_trickBonusTimeForEach = timeLeft / trickList.Count;
			if( _trickLeftToPlay.Count >= 0 )
			{
				SendEvent( EMTBEventType.TRICK_BONUS_SHOW_TEXT , _trickLeftToPlay.Count , timeLeft );
			}

			PlayNextTrickInList ();
		}
		
		/// <summary>
		/// Chains to the next queued trick. When the queue is empty, it ends the trick event
		/// instead.
		/// </summary>
		private void OnTrickAnimFinishedPlay()
		{
			if( !PlayNextTrickInList() )
			{
				SendEvent( EMTBEventType.END_TRICK_EVENT );
			}
		}
		
		/// <summary>
		/// Plays and requests a bonus for the front trick, then removes it. Returns false when
		/// nothing is queued.
		/// </summary>
		private bool PlayNextTrickInList()
		{
			if (_trickLeftToPlay.Count > 0) {
				PlayTrick (_trickLeftToPlay [0]);
				SendEvent( EMTBEventType.TRICK_BONUS_REQUEST , (int)_trickLeftToPlay [0] , 1 +_trickBonusTimeForEach  );
				_trickLeftToPlay.RemoveAt (0);
				
				return true;
			}
			return false;
		}

		public void PlayTrick( Trick.ETrick trickType )
		{
			_trickManager.PlayTrick( trickType );
		}
		
		void OnTrickInputActivatedEvent()
		{
			_trickManager.OnTrickInputActivated();
		}
		void OnTutorialEnd()
		{
			_playerEnergy.SetConsumeRatio(_energyConsumeRate);
		}
		
		/// <summary>
		/// Keeps upward velocity but clamps a falling one to zero, turns off gravity and pauses
		/// energy, so the rider hangs in the air during the trick.
		/// </summary>
		void OnBeginTrickEvent()
		{
			_trickManager.OnBeginTrickEvent ();
			Vector3 currentVelocity = GetComponent<Rigidbody>().velocity;
			if( currentVelocity.y < 0)
			{
				currentVelocity.y = 0.0f;
			}
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<Rigidbody>().velocity = currentVelocity;
			_playerEnergy.Pause();
		}
		
		/// <summary>
		/// Blocks jumping until OnEndTrickEvent clears the flag.
		/// </summary>
		public void OnEnterTrickArea()
		{
			

			_disableJump = true;
		}

		/// <summary>
		/// Restores gravity and energy drain, and lets jumping work again.
		/// </summary>
		public void OnEndTrickEvent()
		{
			_trickManager.OnEndTrickEvent();
			this.GetComponent<Rigidbody>().useGravity = true;
			_playerEnergy.Resume();

			_disableJump = false;
		}
		
		public bool IsDuringTrick()
		{
			return _trickManager.IsDuringTrick();
		}
		
		/// <summary>
		/// Success and try-to-end both give back gravity and energy drain.
		/// </summary>
		void OnTrickSuccess()
		{
			this.GetComponent<Rigidbody>().useGravity = true;
			_playerEnergy.Resume();
		}
		
		void OnToTryEndTrickEvent()
		{
			this.GetComponent<Rigidbody>().useGravity = true;
			_playerEnergy.Resume();
		}
		
		/// <summary>
		/// Restores gravity only.
		/// </summary>
		void OnFailedTrickEvent()
		{
			this.GetComponent<Rigidbody>().useGravity = true;
		}
		
		/// <summary>
		/// Landing faster than 1 runs the trick landing check and lights the smoke for 0.25 s. Each
		/// wheel's hit effect is created once, parented to its wheel collider, and restarted on
		/// later landings.
		/// </summary>
		protected override void Land()
		{
			base.Land();
			
			if( m_Speed > 1.0f )
			{
				_trickManager.OnPlayerLand();
				_smokeExpireTime = SMOKE_DIRT_JUMP_DURATION;
				SetSmokeEffectTurnOn( true );
				
				if( _frontWheelHitParticleFX == null)
				{
					GameObject particleObject = Instantiate( m_frontWheelHitParticleFXPrefab ) as GameObject;
					_frontWheelHitParticleFX = particleObject.GetComponent( typeof( ParticleSystem )) as ParticleSystem;
					_frontWheelHitParticleFX.transform.position = m_FrontWheelCollider.transform.position;
					_frontWheelHitParticleFX.transform.parent = m_FrontWheelCollider.transform;
				}
				else
				{
					_frontWheelHitParticleFX.Stop();
					_frontWheelHitParticleFX.Play();
				}
				if( _rearWheelHitParticleFX == null)
				{
					GameObject particleObject = Instantiate ( m_rearWheelHitParticleFXPrefab ) as GameObject;
					_rearWheelHitParticleFX = particleObject.GetComponent( typeof (ParticleSystem )) as ParticleSystem;
					_rearWheelHitParticleFX.transform.position = m_RearWheelCollider.transform.position;
					_rearWheelHitParticleFX.transform.parent = m_RearWheelCollider.transform;
				}
				else
				{
					_rearWheelHitParticleFX.Stop();
					_rearWheelHitParticleFX.Play();
				}
			}
		}
	}
}
