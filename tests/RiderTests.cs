using System.Collections.Generic;
using System.IO;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Events;
using Fenrivel.Events.Trigger;
using Fenrivel.HUD;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Items;
using Fenrivel.Level;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The rider in a run: bike, controls, pick-ups, effects, death and the trigger events. Player
	/// and GameManager wait for classes of other areas, so a rider standing in for Player (its own
	/// level and difficulty info and effect list) rides the first commit's BasePlayer and
	/// BikeController on a straight flat road.
	/// </summary>
	[Collection("Engine")]
	public class RiderTests
	{
		private const float DT = 0.02f;

		private class TestRider : BasePlayer, ILevelInfo, IGameDifficultyInfo, IPlayerGameEffect
		{
			public GameEffectManager m_effects;
			public float m_energy;
			public bool m_ghost;

			public BikeController m_controller { get { return _bikeController; } }
			public PlayerBendState m_bend { get { return _playerBendingState; } }
			public override bool m_isAuthPlayer { get { return !m_ghost; } }

			protected override void Awake()
			{
				base.Awake();
				m_effects = new GameEffectManager(this);
			}

			protected override void Start()
			{
				base.Start();
				SetLevelInfo(this);
				SetGameDifficultyInfo(this);
			}

			protected override void Update()
			{
				base.Update();
				m_effects.Update();
			}

			protected override void LateUpdate()
			{
				base.LateUpdate();
				m_effects.LateUpdate();
			}

			public SplinePoint m_beginCurrentSplinePoint { get { return null; } }
			public SplinePoint m_endCurrentSplinePoint { get { return null; } }
			public InstanceBlockInfo m_currentInstantBlockInfo { get { return null; } }
			public LayerMask m_groundMask { get { return 1 << 8; } }
			public LayerMask m_obstacleMask { get { return 1 << 9; } }
			public int m_invincibleHelperLayerIndex { get { return 10; } }
			public int m_inactiveInvincibleHelperLayer { get { return 11; } }
			public int m_groundLayerIndex { get { return 8; } }
			public int m_obstacleLayerIndex { get { return 9; } }
			public int m_unpassableObstacleLayerIndex { get { return 12; } }
			public int m_itemLayerIndex { get { return 13; } }
			public int m_triggerEventLayerIndex { get { return 14; } }
			public BlockInfo.EBlockCategory m_lastInstanceBlockCategory { get { return BlockInfo.EBlockCategory.FOREST_FLAT; } }

			public int m_currentDifficultyLevel { get { return 0; } }
			public Dictionary<EDifficultyScore, int> m_currentDifficultyScoreChanceMap { get { return null; } }
			public float m_currentBikeSpeed { get { return 10f; } }
			public float m_currentTimeDurationForNextObstacle { get { return 5f; } }
			public float m_timeLeftBeforeNextLevel { get { return 60f; } }
			public bool m_enableUpdateDifficultyInfo { get; set; }

			public bool m_IsFastForward { get { return m_effects.HaveGameEffect(EGameEffectType.FAST_FORWARD); } }
			public bool m_IsInvincible { get { return m_effects.HaveGameEffect(EGameEffectType.INVINCIBLE); } }
			public bool m_IsPassThrough { get { return m_effects.HaveGameEffect(EGameEffectType.PASS_THROUGH); } }
			public bool m_HasCoinMagnet { get { return m_effects.HaveGameEffect(EGameEffectType.COIN_MAGNET); } }
			public int m_coinCollectedMultiply { get { return m_effects.GetMaxCoinCollectedMultiply(); } }
			public EDifficultyScore m_currentBlockDifficultyScore { get { return EDifficultyScore.SCORE_0; } }

			public void AddEnergy(float energyValue)
			{
				m_energy += energyValue;
			}
		}

		/// <summary>
		/// The stand-in has no collisions: this keeps the body from sinking under the flat road.
		/// </summary>
		private class FlatGround : MonoBehaviour
		{
			void Update()
			{
				Rigidbody body = GetComponent<Rigidbody>();
				if (body.position.y < 0f)
				{
					transform.position = new Vector3(body.position.x, 0f, body.position.z);
					body.velocity = new Vector3(body.velocity.x, Mathf.Max(0f, body.velocity.y), body.velocity.z);
				}
			}
		}

		private readonly List<string> _events = new List<string>();
		private readonly EventMonoBehavior _recorder;

		public RiderTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-rider-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.SetLayerName(20, "InvinciblePlayer");
			Engine.SetLayerName(21, "PlayerCollider");
			Engine.SetLayerName(22, "WheelMeshCollider");
			_recorder = new GameObject("Recorder").AddComponent<EventMonoBehavior>();
			foreach (EMTBEventType type in System.Enum.GetValues(typeof(EMTBEventType)))
			{
				EMTBEventType t = type;
				_recorder.RegisterCallBackForEvent(() => _events.Add(t.ToString()), t);
				_recorder.RegisterCallBackForIntEvent(i => _events.Add(t + ":" + i), t);
			}
		}

		private static T NewPart<T>(GameObject parent, string name) where T : Component
		{
			GameObject part = new GameObject(name);
			part.transform.parent = parent.transform;
			return part.AddComponent<T>();
		}

		private static TestRider NewRider(bool run)
		{
			GameObject go = new GameObject("Rider");
			go.tag = "Player";
			go.SetActive(false);
			go.AddComponent<Rigidbody>();
			TestRider rider = go.AddComponent<TestRider>();
			rider.m_PlayerCollider = NewPart<CapsuleCollider>(go, "Body");
			rider.m_FrontWheelCollider = NewPart<MeshCollider>(go, "FrontWheel");
			rider.m_RearWheelCollider = NewPart<MeshCollider>(go, "RearWheel");
			rider.m_FrontWheel = rider.m_FrontWheelCollider.transform;
			rider.m_RearWheel = rider.m_RearWheelCollider.transform;
			rider.m_PlayerAnimator = go.AddComponent<Animator>();
			rider.m_DriveTrainAnimation = new AnimationClip();
			go.AddComponent<FlatGround>();
			go.SetActive(true);
			Engine.Step(DT);
			RoadSpline road = new RoadSpline();
			for (int i = 0; i <= 80; i++)
			{
				road.AddPointWithWidth(new Vector3(0f, 0f, 5f * i), 6f);
			}
			rider.StartOnRoad(road, 10f);
			if (run)
			{
				rider.StartRunning();
			}
			Engine.Run(0.2f, DT);
			return rider;
		}

		private static T NewItem<T>(Vector3 position) where T : ItemBase
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.position = position;
			go.AddComponent<SphereCollider>().isTrigger = true;
			return go.AddComponent<T>();
		}

		private static InvincibleEffect NewInvincible(TestRider rider, float duration)
		{
			return new InvincibleEffect(rider.m_PlayerCollider, rider.m_FrontWheelCollider, rider.m_RearWheelCollider, null, null,
				duration, false, new Dictionary<ItemCoin.ENutCoinType, int>(), null);
		}

		[Fact]
		public void TheRiderSteersSideStepsJumpsAndDucks()
		{
			TestRider rider = NewRider(true);
			BikeController bike = rider.m_controller;

			bike.m_TargetOffSetSpeed = 2.5f;
			Engine.Run(0.5f, DT);
			Assert.InRange(bike.m_OffsetX, 0.5f, 1.5f);
			Assert.True(rider.m_isMovingOffsetRight);
			Engine.Run(3f, DT);
			Assert.Equal(3f, bike.m_OffsetX, 3);
			Assert.True(rider.m_isAtRoadEdge);
			Assert.Equal(3f, rider.transform.position.x, 1);

			bike.m_TargetOffSetSpeed = 0f;
			PlayerSideSteppingState sideStep = new PlayerSideSteppingState(bike);
			sideStep.SideStep(ESideStepDir.LEFT);
			Assert.True(sideStep.m_isStepping);
			Engine.Run(0.6f, DT);
			Assert.False(sideStep.m_isStepping);
			Assert.Equal(0f, bike.m_OffsetX, 3);
			sideStep.SideStep(ESideStepDir.LEFT);
			Engine.Run(1f, DT);
			Assert.Equal(-1.5f, bike.m_OffsetX, 3);

			Assert.True(rider.m_CanJump);
			_events.Clear();
			rider.OnJumpEvent();
			float top = 0f;
			for (int i = 0; i < 100 && !_events.Contains("BIKE_LAND:" + rider.GetInstanceID()); i++)
			{
				Engine.Step(DT);
				top = Mathf.Max(top, rider.transform.position.y);
				Assert.False(rider.transform.position.y > 0.5f && rider.m_CanJump);
			}
			Assert.InRange(top, 1.5f, 2.2f);
			Assert.Contains("BIKE_LAND:" + rider.GetInstanceID(), _events);
			Engine.Step(DT);
			Assert.True(rider.m_CanJump);

			rider.m_bend.StartBend();
			rider.m_bend.EndBend();
			Engine.Run(0.3f, DT);
			Assert.True(rider.m_IsBending);
			Assert.Equal(1.5f, rider.m_PlayerCollider.height, 2);
			Engine.Run(1f, DT);
			Assert.False(rider.m_IsBending);
			Assert.Equal(2f, rider.m_PlayerCollider.height, 2);
			Assert.True(rider.transform.position.z > 40f);
		}

		[Fact]
		public void OnScreenButtonsPassPressesAndAHiddenButtonOnlyItsRelease()
		{
			GameObject go = new GameObject("JumpAndDuck");
			go.SetActive(false);
			JumpAndDuckButtons buttons = go.AddComponent<JumpAndDuckButtons>();
			ButtonCallBack jump = NewPart<ButtonCallBack>(go, "Jump");
			ButtonCallBack duck = NewPart<ButtonCallBack>(go, "Duck");
			UISprite duckSprite = NewPart<UISprite>(duck.gameObject, "Icon");
			typeof(JumpAndDuckButtons).GetField("_jumpButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(buttons, jump);
			typeof(JumpAndDuckButtons).GetField("_duckButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(buttons, duck);
			go.SetActive(true);
			List<string> presses = new List<string>();
			buttons.me_onJumpButtonPress += p => presses.Add("jump " + p);
			buttons.me_onDuckButtonPress += p => presses.Add("duck " + p);

			jump.gameObject.SendMessage("OnPress", true);
			duck.gameObject.SendMessage("OnPress", true);
			buttons.EnableDuckInput(false);
			Assert.False(duckSprite.enabled);
			duck.gameObject.SendMessage("OnPress", false);
			duck.gameObject.SendMessage("OnPress", true);
			Assert.Equal(new[] { "jump True", "duck True", "duck False" }, presses);
		}

		[Fact]
		public void PickUpsSendTheirEventsOnceWhenTheRiderTouchesThem()
		{
			TestRider rider = NewRider(false);
			GameObject glow = new GameObject("Glow");
			PlayerEnergyRenderer energyRenderer = rider.gameObject.AddComponent<PlayerEnergyRenderer>();
			energyRenderer.m_effectObjects = new[] { glow };
			Engine.Step(DT);

			ItemCoin redNut = NewItem<ItemCoin>(Vector3.zero);
			redNut.m_coinType = ItemCoin.ENutCoinType.ENCT_3;
			ItemScore score = NewItem<ItemScore>(Vector3.zero);
			ItemEnergy can = NewItem<ItemEnergy>(Vector3.zero);
			can.m_energyTimes = 5f;
			_events.Clear();
			redNut.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			redNut.gameObject.SendMessage("OnTriggerEnter", rider.m_FrontWheelCollider);
			score.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			can.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			Assert.Equal(new[] { "COIN_COLLECTED", "COIN_COLLECTED:3", "SCORE_COLLECTED", "ENERGY_REGEN_EFFECT" }, _events);
			Assert.Equal(150f, rider.m_energy);
			Assert.False(redNut.gameObject.activeSelf);
			Assert.True(glow.activeSelf);
			Engine.Run(1.1f, DT);
			Assert.False(glow.activeSelf);

			// A nut that appears again counts again; only a rider collects it.
			redNut.gameObject.SetActive(true);
			_events.Clear();
			redNut.gameObject.SendMessage("OnTriggerEnter", new GameObject("Elephant").AddComponent<BoxCollider>());
			Assert.True(redNut.gameObject.activeSelf);
			redNut.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			Assert.Contains("COIN_COLLECTED:3", _events);
		}

		[Fact]
		public void TheMagnetPullsNearbyNutsAndMultipliesThemForItsTime()
		{
			TestRider rider = NewRider(false);
			GameObject look = new GameObject("MagnetLook");
			PlayerMagnetRenderer magnetRenderer = NewPart<PlayerMagnetRenderer>(rider.gameObject, "Magnet");
			magnetRenderer.m_effectObjects = new[] { look };
			ItemCoin near = NewItem<ItemCoin>(rider.transform.position + new Vector3(4f, 0f, 8f));
			ItemCoin far = NewItem<ItemCoin>(rider.transform.position + new Vector3(0f, 0f, 30f));
			ItemEnergy can = NewItem<ItemEnergy>(rider.transform.position + new Vector3(0f, 0f, 5f));

			_events.Clear();
			rider.m_effects.ApplyGameEffect(new MagnetEffect(rider.transform, magnetRenderer, 5f, 2, null), rider.gameObject);
			Assert.True(rider.m_HasCoinMagnet);
			Assert.True(look.activeSelf);
			Assert.Equal(2, rider.m_coinCollectedMultiply);
			Engine.Run(1f, DT);
			Assert.Contains("COIN_COLLECTED:1", _events);
			Assert.False(near.gameObject.activeSelf);
			Assert.True(far.gameObject.activeSelf);
			Assert.True(can.gameObject.activeSelf);

			// The largest multiplier of the effects on counts, not their product.
			rider.m_effects.ApplyGameEffect(new MagnetEffect(rider.transform, magnetRenderer, 5f, 3, null), rider.gameObject);
			Assert.Equal(3, rider.m_coinCollectedMultiply);
			Engine.Run(5.1f, DT);
			Assert.False(rider.m_HasCoinMagnet);
			Assert.Equal(1, rider.m_coinCollectedMultiply);
			Assert.False(look.activeSelf);
			Assert.Contains("MAGNET_EFFECT_OFF", _events);
			Assert.True(far.gameObject.activeSelf);
		}

		[Fact]
		public void FastStartProtectsTheRiderForItsRealSecondsAndPausesWithTime()
		{
			TestRider rider = NewRider(false);
			_events.Clear();
			rider.m_effects.ApplyGameEffect(new FastStartEffect(60f, null), rider.gameObject);
			rider.m_effects.ApplyGameEffect(new MagnetEffect(rider.transform, null, 60f, 1, null), rider.gameObject);
			rider.m_effects.ApplyGameEffect(NewInvincible(rider, 60f), rider.gameObject);
			Assert.Contains("INVINCIBLE_EFFECT_ON", _events);
			Assert.Equal("InvinciblePlayer", LayerMask.LayerToName(rider.m_PlayerCollider.gameObject.layer));

			Time.timeScale = 2f;
			Engine.Run(30f, 0.1f);
			Time.timeScale = 0f;
			Engine.Run(20f, 0.1f);
			Time.timeScale = 2f;
			Engine.Run(29f, 0.1f);
			Assert.True(rider.m_effects.HaveGameEffect(EGameEffectType.FAST_START));
			Assert.True(rider.m_IsInvincible);
			Engine.Run(1.5f, 0.1f);
			Time.timeScale = 1f;
			Assert.False(rider.m_effects.HaveGameEffect(EGameEffectType.FAST_START));
			Assert.False(rider.m_IsInvincible);
			Assert.False(rider.m_HasCoinMagnet);
			Assert.Contains("INVINCIBLE_EFFECT_OFF", _events);
			Assert.Equal("PlayerCollider", LayerMask.LayerToName(rider.m_PlayerCollider.gameObject.layer));
			Assert.Equal("WheelMeshCollider", LayerMask.LayerToName(rider.m_RearWheelCollider.gameObject.layer));
		}

		[Fact]
		public void AfterAHurtTheRiderPassesThroughForASecondAndArmourOutlastsIt()
		{
			TestRider rider = NewRider(false);
			rider.m_effects.ApplyGameEffect(new PassThroughEffect(rider.m_PlayerCollider, rider.m_FrontWheelCollider, rider.m_RearWheelCollider, null, 1f, null, rider), rider.gameObject);
			Assert.True(rider.m_IsPassThrough);
			Assert.Equal("InvinciblePlayer", LayerMask.LayerToName(rider.m_FrontWheelCollider.gameObject.layer));
			Engine.Run(1.1f, DT);
			Assert.False(rider.m_IsPassThrough);
			Assert.Equal("WheelMeshCollider", LayerMask.LayerToName(rider.m_FrontWheelCollider.gameObject.layer));

			int ended = 0;
			rider.m_effects.ApplyGameEffect(NewInvincible(rider, 2f), rider.gameObject);
			rider.m_effects.ApplyGameEffect(new PassThroughEffect(rider.m_PlayerCollider, rider.m_FrontWheelCollider, rider.m_RearWheelCollider, null, 1f, e => ended++, rider), rider.gameObject);
			Engine.Run(1.1f, DT);
			Assert.Equal(1, ended);
			Assert.Equal("InvinciblePlayer", LayerMask.LayerToName(rider.m_PlayerCollider.gameObject.layer));
			Engine.Run(1f, DT);
			Assert.Equal("PlayerCollider", LayerMask.LayerToName(rider.m_PlayerCollider.gameObject.layer));
		}

		[Fact]
		public void MudSlowsAnUnprotectedRiderWhileItLastsAndArmourWashesItOff()
		{
			TestRider rider = NewRider(true);
			MudEffect mud = new MudEffect(rider, null, null);
			Assert.True(rider.m_effects.ApplyGameEffect(mud, rider.gameObject));
			Assert.Equal(MudEffect.MUD_SPEED_RATIO, rider.m_SpeedModifier);
			Assert.Equal(5f, rider.m_Speed, 1);
			for (int i = 0; i < 10; i++)
			{
				Engine.Run(0.2f, DT);
				Assert.True(rider.m_effects.RefreshExistEffect(EGameEffectType.MUD));
			}
			rider.m_effects.DeapplyFirstOccurenceNegativeEffect();
			Assert.Equal(1f, rider.m_SpeedModifier);

			rider.m_effects.ApplyGameEffect(new MudEffect(rider, null, null), rider.gameObject);
			Engine.Run(MudEffect.MUD_DURATION + 0.1f, DT);
			Assert.False(rider.m_effects.HaveGameEffect(EGameEffectType.MUD));
			Assert.Equal(1f, rider.m_SpeedModifier);

			rider.m_effects.ApplyGameEffect(NewInvincible(rider, 5f), rider.gameObject);
			Assert.False(rider.m_effects.ApplyGameEffect(new MudEffect(rider, null, null), rider.gameObject));
		}

		[Fact]
		public void EnergyDrainsWithTimeAndHurtsButNotWhilePaused()
		{
			PlayerEnergy energy = new PlayerEnergy(90f);
			energy.SetConsumeRatio(1f);
			Time.timeScale = 2f;
			Engine.Run(1f, 0.1f);
			for (int i = 0; i < 10; i++)
			{
				energy.Update();
			}
			Time.timeScale = 1f;
			Assert.Equal(90f - 1.25f, energy.m_currentRealEnergy, 3);
			energy.ConsumeEnergy(25f);
			energy.Pause();
			energy.ConsumeEnergy(70f);
			Assert.False(energy.IsRunOutOfEnergy());
			energy.Resume();
			Assert.False(energy.IsRunOutOfEnergy());
			Engine.Step(0.3f);
			energy.Update();
			Assert.False(energy.IsRunOutOfEnergy());
			Engine.Step(0.3f);
			energy.Update();
			Assert.True(energy.IsRunOutOfEnergy());
			energy.OnRevived();
			Assert.Equal(45f, energy.m_currentRealEnergy);
		}

		[Fact]
		public void ADeadRiderFallsAndARevivedOneRidesOnFromTheSpline()
		{
			TestRider rider = NewRider(true);
			Transform body = rider.transform;
			PlayerDeadManager deadManager = new PlayerDeadManager(body, body, new SkinnedMeshRenderer[0], body, body,
				NewPart<Animator>(rider.gameObject, "DeadAnimator"), null, rider, rider.m_controller);
			_events.Clear();
			deadManager.Dead(EDeadAnimation.NONE);
			Assert.Contains("BIKE_DEAD:" + rider.GetInstanceID(), _events);
			Assert.True(rider.m_isDead);
			Assert.True(deadManager.m_IsDead);
			float z = body.position.z;
			Engine.Run(1f, DT);
			Assert.True(body.position.z < z + 1f);

			deadManager.Revive();
			Assert.Contains("BIKE_REVIVED", _events);
			Assert.False(rider.m_isDead);
			rider.StartRunning();
			Engine.Run(1f, DT);
			Assert.True(body.position.z > z + 5f);
		}

		[Fact]
		public void TriggerEventsFireOnceForTheRiderAndNeverForAGhost()
		{
			TestRider rider = NewRider(false);
			TestRider ghost = NewRider(false);
			ghost.m_ghost = true;
			List<TriggerEventBehaviour> triggers = new List<TriggerEventBehaviour>();
			foreach (EEventTrigger trigger in new[] { EEventTrigger.ENTER_TRICK_AREA, EEventTrigger.START, EEventTrigger.END })
			{
				TrickEvent trickEvent = new GameObject("Trick").AddComponent<TrickEvent>();
				trickEvent.m_eventTrigger = trigger;
				triggers.Add(trickEvent);
			}
			InputTurnSplineDisabledEvent turnStart = new GameObject("TurnStart").AddComponent<InputTurnSplineDisabledEvent>();
			turnStart.m_turnType = InputTurnSplineDisabledEvent.ETurnType.RIGHT;
			InputTurnSplineDisabledEvent turnEnd = new GameObject("TurnEnd").AddComponent<InputTurnSplineDisabledEvent>();
			turnEnd.m_eventTrigger = EEventTrigger.END;
			triggers.Add(turnStart);
			triggers.Add(turnEnd);

			_events.Clear();
			foreach (TriggerEventBehaviour trigger in triggers)
			{
				trigger.gameObject.SendMessage("OnTriggerEnter", ghost.m_PlayerCollider);
				trigger.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
				trigger.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			}
			Assert.Equal(new[] { "ENTER_TRICK_AREA", "BEGIN_TRICK_EVENT", "REQUEST_INPUT_TRICK_START", "END_REQUEST_INPUT", "TRICK_EVENT_TRY_TO_END",
				"REQUEST_INPUT_TURN_RIGHT", "END_REQUEST_INPUT", "BIKE_TURNING_EVENT_SUCCESS" }, _events.FindAll(e => !e.Contains(":")));

			triggers[1].Reset();
			_events.Clear();
			triggers[1].gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			Assert.Contains("BEGIN_TRICK_EVENT", _events);
		}

		[Fact]
		public void ATutorialStepPausesUntilTheRiderUsesTheControlAndFinishEndsTheTutorial()
		{
			TestRider rider = NewRider(true);
			TriggerCheckPointEvent jumping = new GameObject("Jumping").AddComponent<TriggerCheckPointEvent>();
			jumping.m_checkPointName = TriggerCheckPointEvent.ECheckPointName.JUMPING;
			jumping.m_tutorialStep = ETutorialSteps.START_TEACH_JUMPING;
			TriggerCheckPointEvent finish = new GameObject("Finish").AddComponent<TriggerCheckPointEvent>();
			finish.m_checkPointName = TriggerCheckPointEvent.ECheckPointName.FINISH;
			finish.m_eventTrigger = EEventTrigger.END;

			_events.Clear();
			jumping.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			Engine.Run(0.5f, DT);
			Assert.Equal(new[] { "CHECK_POINT_START", "CHECK_POINT_START:1", "TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP", "TUTORIAL_PAUSE" },
				_events.FindAll(e => e.StartsWith("CHECK") || e.StartsWith("TUTORIAL")));
			rider.OnJumpEvent();
			Engine.Step(DT);
			Assert.Contains("TUTORIAL_RESUME", _events);

			_events.Clear();
			finish.gameObject.SendMessage("OnTriggerEnter", rider.m_PlayerCollider);
			Assert.Equal(new[] { "CHECK_POINT_END", "TURTORIAL_SUCCESSFUL" }, _events.FindAll(e => !e.Contains(":")));
		}

		[Fact]
		public void SkillsAndOwnedTricksComeFromTheSaveFile()
		{
			File.WriteAllText(Path.Combine(Engine.PersistentDataPath, "skills.json"), "{\"SkillCoin\":3,\"PurchasedTricks\":[2]}\n");
			GameObject go = new GameObject("GameManager");
			SkillManager skills = go.AddComponent<SkillManager>();
			Assert.True(skills.OwnThisTrick(Trick.ETrick.TRICK2));
			Assert.True(skills.OwnThisTrick(Trick.ETrick.TRICK6));
			Assert.False(skills.OwnThisTrick(Trick.ETrick.TRICK1));

			Dictionary<ItemCoin.ENutCoinType, int> ratio = new Dictionary<ItemCoin.ENutCoinType, int>();
			int multiply;
			skills.GetCoinSkillInfo(out multiply, ratio);
			Assert.Equal(100, ratio[ItemCoin.ENutCoinType.ENCT_2]);
			Engine.Step(DT);
			skills.GetCoinSkillInfo(out multiply, ratio);
			Assert.Equal(0, ratio[ItemCoin.ENutCoinType.ENCT_2]);
			Assert.Equal(1, multiply);

			UnityEngine.Object.Destroy(go);
			Engine.Step(DT);
			Assert.Contains("\"PurchasedTricks\":[2]", File.ReadAllText(Path.Combine(Engine.PersistentDataPath, "skills.json")));
		}
	}
}
