using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.GameEffect;
using Fenrivel.Brooster;
using Fenrivel.Customization;
using Fenrivel.Events;
using Fenrivel.Events.Trigger;
using Fenrivel.Factory;
using Fenrivel.Host;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Items;
using Fenrivel.Level;
using Fenrivel.PlayerInput;
using Fenrivel.Setting;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The rider in a run: the game scene as the game builds it (GameManager, LevelConstructor
	/// with the placeholder blocks and the shipped data, Player, ghost rider, HUD), with every
	/// reference the scene would set filled by a blank object. The stand-in has no collisions, so
	/// the road's ground and the touches of pick-ups and obstacles are sent as the engine would.
	/// </summary>
	[Collection("Engine")]
	public class RiderTests : IDisposable
	{
		/// <summary>
		/// Frame time for Engine.Step; at 0.02 s, one simulated second is 50 frames.
		/// </summary>
		private const float DT = 0.02f;

		/// <summary>
		/// Stands in for the physics: holds the body on the road and sends the trigger message of
		/// each pick-up it reaches.
		/// </summary>
		private class PhysicsStandIn : MonoBehaviour
		{
			/// <summary>
			/// Runs every frame on each rider built by Rider, which adds this component after the
			/// Rigidbody and the BasePlayer it reads.
			/// </summary>
			void Update()
			{
				Rigidbody body = GetComponent<Rigidbody>();
				float road = GetComponent<BasePlayer>().m_currentSplinePosition.y;
				// If the body has sunk below the road height at its spline position, it is lifted
				// back and only its downward speed is cut, so a falling rider lands while a jump
				// keeps rising: a y velocity of -3 becomes 0, one of +2 stays 2.
				if (body.position.y < road)
				{
					transform.position = new Vector3(body.position.x, road, body.position.z);
					body.velocity = new Vector3(body.velocity.x, Mathf.Max(0f, body.velocity.y), body.velocity.z);
				}
				// The rider's capsule is passed as the entering collider, since item trigger
				// handlers take the collider that touched them.
				Collider collider = GetComponentInChildren<CapsuleCollider>();
				foreach (ItemBase item in UnityEngine.Object.FindObjectsOfType<ItemBase>())
				{
					// A squared distance under 2 is a reach of about 1.41 units. An item inside it
					// is sent OnTriggerEnter on every frame it stays there, not once.
					if ((item.transform.position - transform.position).sqrMagnitude < 2f)
					{
						item.gameObject.SendMessage("OnTriggerEnter", collider);
					}
				}
			}
		}

		/// <summary>
		/// A loaded friends' board with one score.
		/// </summary>
		private class FriendsBoard : Fenrivel.Online.OnlineLeaderboard
		{
			/// <summary>
			/// Seeds one top score for the board and marks it ready through reflection, so it reads
			/// as loaded without any request.
			/// </summary>
			public FriendsBoard(int score) : base(ApplicationFactory.GetGameOnlineManager(), null, new Fenrivel.Online.OnlineProfilePictureCollection(ApplicationFactory.GetGameOnlineManager()))
			{
				pm_topScoreList.Add(new Fenrivel.Online.OnlineScoreObj(score, 1, "friend", "Friend", null));
				typeof(Fenrivel.Online.OnlineLeaderboard).GetProperty("m_isScoresReady").SetValue(this, true);
			}

			/// <summary>
			/// The request and parse overrides do nothing, so the board never changes and holds
			/// only the seeded score.
			/// </summary>
			protected override void InternalRequestUpdateCurrentUserScore(int score)
			{
			}

			protected override void InternalRequestNewLeaderboard(int localFriendScoreCount, int topFriendScoreCount)
			{
			}

			protected override void OnGotScores(Dictionary<string, object> scoreJsonDict)
			{
			}
		}

		/// <summary>
		/// Each raised event as its type name, or as "TYPE:value" for events sent with an int, such
		/// as "JUMP:" plus the player's instance id; tests search it and clear it between steps.
		/// </summary>
		private readonly List<string> _events = new List<string>();
		/// <summary>
		/// Set by StartGame; null in a test that doesn't call it.
		/// </summary>
		private GameManager _game;
		private Player _player;
		private LevelConstructor _level;
		private HUDManager _hud;

		/// <summary>
		/// Each test gets a reset engine and its own save folder, so profile and skill files don't
		/// carry over between tests.
		/// </summary>
		public RiderTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-rider-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			// Touch positions in the tests are in this 1280 by 720 space.
			Engine.SetScreen(1280, 720);
			// Names go to layers 9 to 18 in this order, so NameToLayer("PlayerCollider") is 16 and
			// "InvinciblePlayer" is 18; the game code and the asserts look layers up by these
			// names.
			string[] layers = { "PlayerGround", "PlayerObstacle", "NoPassObstacle", "TriggerEvent", "InvincibleHelper", "InactiveInvincibleHelper", "Item", "PlayerCollider", "WheelMeshCollider", "InvinciblePlayer" };
			for (int i = 0; i < layers.Length; i++)
			{
				Engine.SetLayerName(9 + i, layers[i]);
			}
			GameSceneFactory.ClearAllObjects();
			// A fixed seed makes block, item and spawn choices repeat from run to run.
			UnityEngine.Random.InitState(5);
			EventMonoBehavior recorder = new GameObject("Recorder").AddComponent<EventMonoBehavior>();
			foreach (EMTBEventType type in Enum.GetValues(typeof(EMTBEventType)))
			{
				// Each callback captures its own type value.
				EMTBEventType t = type;
				// Both a plain and an int callback are registered for each type; which one fires
				// depends on how the event is sent.
				recorder.RegisterCallBackForEvent(() => _events.Add(t.ToString()), t);
				recorder.RegisterCallBackForIntEvent(i => _events.Add(t + ":" + i), t);
			}
		}

		/// <summary>
		/// StartGame and some tests change the platform and the input type, which are shared with
		/// the other tests in the "Engine" collection, so both are set to Android and tilting here.
		/// </summary>
		public void Dispose()
		{
			Engine.Platform = RuntimePlatform.Android;
			ApplicationFactory.GetInputSetting().m_inputType = EInputType.TILTING;
		}

		/// <summary>
		/// A new, empty object named name, parented under parent.
		/// </summary>
		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		/// <summary>
		/// Finds only non-public instance fields that the runtime type declares or inherits as
		/// non-private; for a private field of a base class GetField returns null and the GetValue
		/// call throws.
		/// </summary>
		private static object GetField(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Has the same lookup rule as GetField.
		/// </summary>
		private static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// Fills the empty serialized references of a game behaviour with blank objects, and its
		/// empty lists and strings, as a scene would.
		/// </summary>
		private static T Fill<T>(T behaviour, int depth = 0) where T : Component
		{
			// Walks from the runtime type up through its base types while they are in the game's
			// assembly, so fields of engine classes such as MonoBehaviour are never touched.
			for (Type t = behaviour.GetType(); t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
			{
				// DeclaredOnly visits each field once, at the level that declares it.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					// Skips fields a scene wouldn't set (neither public nor [SerializeField]),
					// readonly fields, and fields already holding a value. Values set earlier, as
					// in a Rider prepare callback, are kept. Value-type fields are never null when
					// boxed, so ints, floats and enums are always skipped.
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(behaviour) != null)
					{
						continue;
					}
					// Strings become empty, arrays become zero-length arrays of their element
					// type, and List<> fields become new empty lists.
					if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
					{
						f.SetValue(behaviour, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					}
					else if (ft == typeof(GameObject) || ft == typeof(Transform))
					{
						// A GameObject or Transform field gets a new child named after the field.
						GameObject go = Child(behaviour.gameObject, f.Name);
						f.SetValue(behaviour, ft == typeof(Transform) ? (object)go.transform : go);
					}
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth < 3)
					{
						Component part = Child(behaviour.gameObject, f.Name).AddComponent(ft);
						f.SetValue(behaviour, ft.Assembly == t.Assembly ? Fill(part, depth + 1) : part);
					}
				}
			}
			return behaviour;
		}

		/// <summary>
		/// Components are added while the object is inactive, so none of them wakes before
		/// Engine.MarkAsPrefab; the object is switched active again afterwards.
		/// </summary>
		private static GameObject Prefab(string name, params Type[] components)
		{
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			foreach (Type type in components)
			{
				prefab.AddComponent(type);
			}
			Engine.MarkAsPrefab(prefab);
			prefab.SetActive(true);
			return prefab;
		}

		/// <summary>
		/// The Rigidbody goes on first because the rider and PhysicsStandIn read it. prepare runs
		/// before Fill, so any reference it sets is kept rather than replaced by a blank.
		/// </summary>
		private static T Rider<T>(GameObject scene, string name, Action<T> prepare = null) where T : BasePlayer
		{
			GameObject go = Child(scene, name);
			go.AddComponent<Rigidbody>();
			T rider = go.AddComponent<T>();
			rider.m_DriveTrainAnimation = new AnimationClip();
			if (prepare != null)
			{
				prepare(rider);
			}
			Fill(rider);
			// The front wheel object made by Fill has no renderer, so one is added.
			rider.m_FrontWheel.gameObject.AddComponent<MeshRenderer>();
			// Tests compare this layer's name, and an invincibility effect switches it to
			// "InvinciblePlayer".
			rider.m_PlayerCollider.gameObject.layer = LayerMask.NameToLayer("PlayerCollider");
			go.AddComponent<PhysicsStandIn>();
			return rider;
		}

		/// <summary>
		/// Builds the game scene and runs it through the start countdown.
		/// </summary>
		private void StartGame(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string environmentXml = null)
		{
			// The platform, together with the input setting, picks which input component the rider
			// gets: PlayerPCInput on WindowsPlayer, or PlayerPhoneHUDInput or PlayerPhoneInput on
			// Android.
			Engine.Platform = platform;
			if (environmentXml != null)
			{
				// Registered under this resource path so the level reads this environment table.
				Engine.RegisterResource("XML/test_environment_data", new TextAsset(environmentXml));
			}
			GameObject scene = new GameObject("Scene");
			// The scene stays inactive while it is built, so no component wakes until every
			// reference is in place; activating it below wakes them all.
			scene.SetActive(false);
			GameObject uiCamera = Child(scene, "UI Camera");
			uiCamera.AddComponent<UnityEngine.Camera>();
			uiCamera.AddComponent<UICamera>();

			GameObject levelObject = Child(scene, "LevelConstructor");
			ItemPlacementManager items = levelObject.AddComponent<ItemPlacementManager>();
			// Item prefabs with sphere colliders for the placement manager to copy.
			items.m_coinPrefabs = Prefab("Nut", typeof(SphereCollider), typeof(ItemCoin)).transform;
			items.m_scoreItemPrefab = Prefab("ScoreItem", typeof(SphereCollider), typeof(ItemScore)).transform;
			items.m_energyItemPrefab = Prefab("Energy", typeof(SphereCollider), typeof(ItemEnergy)).transform;
			_level = levelObject.AddComponent<LevelConstructor>();
			// The placeholder blocks and obstacle table are set before Fill, so Fill leaves them
			// alone.
			_level.m_debugBlockGroupList = PlaceholderBlockBuilder.BuildBlockGroups();
			_level.m_startupBlockList = new[] { PlaceholderBlockBuilder.BuildStartupBlock() };
			_level.m_startupBlockGroupList = new[] { PlaceholderBlockBuilder.BuildStartupBlockGroup() };
			_level.m_obstacleTable = PlaceholderBlockBuilder.BuildObstacleTable();
			Fill(_level);

			_player = Rider<Player>(scene, "Player", p =>
			{
				// Both wheels share one particle prefab. It is set in prepare so Fill doesn't
				// replace it.
				p.m_frontWheelHitParticleFXPrefab = Prefab("WheelHit", typeof(ParticleSystem));
				p.m_rearWheelHitParticleFXPrefab = p.m_frontWheelHitParticleFXPrefab;
			});
			_player.gameObject.tag = "Player";
			GameObject gameObject = Child(scene, "GameManager");
			gameObject.tag = "GameManager";
			// SkillManager sits on the same object as GameManager.
			gameObject.AddComponent<SkillManager>();
			_game = gameObject.AddComponent<GameManager>();
			_game.m_levelConstructor = _level;
			_game.m_tutorialDisabled = true;
			_game.m_player = _player;
			Child(_player.gameObject, "Bike").AddComponent<BikeCustomization>().SetElement(EPart.BIKE_FRAME, "Bike_Default_Frame_Bike");
			_game.m_autoPlayer = Rider<AutoPlayer>(scene, "AutoPlayer");
			GameObject picture = Child(scene, "AutoPlayerPic");
			picture.tag = "AutoPlayerPic";
			Fill(picture.AddComponent<AutoPlayerPicture>());
			GameObject elephant = Prefab("Elephant", typeof(Rigidbody), typeof(BoxCollider), typeof(ElephentBehaviour));
			_game.m_elephentPrefab = Fill(elephant.GetComponent<ElephentBehaviour>());
			// A one-second, single-channel clip at 44100 samples per second.
			_game.m_elephentPrefab.m_screamClips = new[] { AudioClip.Create("Scream", 44100, 1, 44100, false) };
			SetField(_game, "_patternPackFileName", "test_pattern_pack");
			// Fill runs last on _game, after every reference set by hand.
			Fill(_game);
			GameObject hudObject = Child(scene, "HUDManager");
			hudObject.AddComponent<UIRoot>();
			_hud = Fill(hudObject.AddComponent<HUDManager>());
			// Fill made a trick button panel; it is destroyed and the field cleared so the HUD
			// runs without one.
			UnityEngine.Object.DestroyImmediate(_hud.m_trickButtonPanel.gameObject);
			_hud.m_trickButtonPanel = null;
			// The score label from Fill gets colour and scale tweens added.
			GameObject scoreLabel = ((Component)GetField(_hud.m_localPlayerScorePanel, "m_scoreNumberLabel")).gameObject;
			scoreLabel.AddComponent<TweenColor>();
			scoreLabel.AddComponent<TweenScale>();
			// Adds a "Foreground" child with a sprite under the progress bar made by Fill.
			Child(_hud.m_gestureHUD.m_progressBar.gameObject, "Foreground").AddComponent<UISprite>();
			// The gesture manager is given the HUD's own gesture HUD.
			Fenrivel.HUD.GestureManager gestures = Child(scene, "GestureManager").AddComponent<Fenrivel.HUD.GestureManager>();
			gestures.m_gestureHUD = _hud.m_gestureHUD;
			Fill(gestures);

			// The input manager's private scene references are set before Fill, so Fill keeps
			// them.
			PlayerInputManager input = _player.gameObject.AddComponent<PlayerInputManager>();
			SetField(input, "_gameManager", _game);
			SetField(input, "_hudManager", _hud);
			Fill(input);

			scene.SetActive(true);
			// Up to 300 frames, or 6 simulated seconds, for the start countdown; the assert fails
			// the test if RUN isn't reached.
			for (int i = 0; i < 300 && _game.m_gameManagerState != GameManager.EState.RUN; i++)
			{
				Engine.Step(DT);
			}
			Assert.Equal(GameManager.EState.RUN, _game.m_gameManagerState);
		}

		private void HitObstacle(ObstacleInfo.ECollideResult result, bool destroyable = false)
		{
			GameObject obstacle = new GameObject("Obstacle");
			obstacle.layer = LayerMask.NameToLayer("PlayerObstacle");
			obstacle.transform.position = _player.transform.position + _player.transform.forward;
			ObstacleInfo info = obstacle.AddComponent<ObstacleInfo>();
			info.m_collideResult = result;
			info.m_destroyable = destroyable;
			Collision collision = new Collision();
			collision.collider = obstacle.AddComponent<BoxCollider>();
			collision.contacts = new[] { new ContactPoint { point = obstacle.transform.position, normal = -_player.transform.forward } };
			_player.gameObject.SendMessage("OnCollisionEnter", collision);
		}

		private float Energy { get { return _player.m_playerEnergy.m_currentRealEnergy; } }

		/// <summary>
		/// Places an item relative to the rider with a trigger sphere. At Vector3.zero it is within
		/// PhysicsStandIn's reach and is picked up on the next step; six units to the side is a
		/// squared distance of 36, outside that reach.
		/// </summary>
		private T Place<T>(Vector3 offset) where T : ItemBase
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.position = _player.transform.position + offset;
			go.AddComponent<SphereCollider>().isTrigger = true;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// True once a BIKE_LAND event carrying the player's instance id has been recorded since
		/// _events was last cleared.
		/// </summary>
		private bool Landed { get { return _events.Contains("BIKE_LAND:" + _player.GetInstanceID()); } }

		[Fact]
		public void TheKeyboardSteersSideStepsJumpsAndDucksTheRider()
		{
			StartGame();
			Assert.NotNull(_player.GetComponent<PlayerPCInput>());
			Engine.Run(3f, DT);
			// Holding the right arrow for a second moves the offset past 1; after two more seconds
			// it sits at the maximum.
			Engine.SetKey(KeyCode.RightArrow, true);
			Engine.Run(1f, DT);
			Assert.Contains("TURN_RIGHT", _events);
			Assert.True(_player.m_OffsetSplineX > 1f);
			Engine.Run(2f, DT);
			Assert.Equal(_player.m_MaxOffsetSplineX, _player.m_OffsetSplineX, 2);
			Engine.SetKey(KeyCode.RightArrow, false);
			// A one-frame press of Z brings the rider back to the centre line within a second.
			Engine.SetKey(KeyCode.Z, true);
			Engine.Step(DT);
			Engine.SetKey(KeyCode.Z, false);
			Engine.Run(1f, DT);
			Assert.Equal(0f, _player.m_OffsetSplineX, 2);

			_events.Clear();
			// Space pressed for a single frame is enough to jump.
			Engine.SetKey(KeyCode.Space, true);
			Engine.Step(DT);
			Engine.SetKey(KeyCode.Space, false);
			Assert.Contains("JUMP:" + _player.GetInstanceID(), _events);
			float top = 0f;
			for (int i = 0; i < 100 && !Landed; i++)
			{
				Engine.Step(DT);
				top = Mathf.Max(top, _player.m_HeightFromGround);
				// Checked every airborne frame: once higher than 0.5 above the ground, the rider
				// can't jump again.
				Assert.False(_player.m_HeightFromGround > 0.5f && _player.m_CanJump);
			}
			// The jump peaks between 1 and 1.6 units above the ground.
			Assert.InRange(top, 1f, 1.6f);
			Assert.True(Landed);

			// Holding down bends the rider and shrinks its collider below a height of 2; releasing
			// straightens it within a second.
			Engine.SetKey(KeyCode.DownArrow, true);
			Engine.Run(0.2f, DT);
			Assert.True(_player.m_IsBending);
			Assert.True(_player.m_PlayerCollider.height < 2f);
			Engine.SetKey(KeyCode.DownArrow, false);
			Engine.Run(1f, DT);
			Assert.False(_player.m_IsBending);
		}

		[Fact]
		public void TheOnScreenButtonsAndThumbstickDriveTheRider()
		{
			// HUD input on Android gives the on-screen buttons and thumbstick.
			ApplicationFactory.GetInputSetting().m_inputType = EInputType.HUD;
			StartGame(RuntimePlatform.Android);
			PlayerInputManager input = _player.GetComponent<PlayerInputManager>();
			Assert.NotNull(_player.GetComponent<PlayerPhoneHUDInput>());
			Engine.Run(3f, DT);
			// The jump and duck buttons are read from private fields of the button panel that Fill
			// created.
			Fenrivel.HUD.ButtonCallBack jump = (Fenrivel.HUD.ButtonCallBack)GetField(input.m_jumpAndDuckButtons, "_jumpButton");
			Fenrivel.HUD.ButtonCallBack duck = (Fenrivel.HUD.ButtonCallBack)GetField(input.m_jumpAndDuckButtons, "_duckButton");
			// A press and a release sent one after the other act as a tap.
			jump.gameObject.SendMessage("OnPress", true);
			jump.gameObject.SendMessage("OnPress", false);
			Assert.Contains("JUMP:" + _player.GetInstanceID(), _events);
			for (int i = 0; i < 100 && !Landed; i++)
			{
				Engine.Step(DT);
			}
			duck.gameObject.SendMessage("OnPress", true);
			Engine.Run(0.6f, DT);
			Assert.True(_player.m_IsBending);
			duck.gameObject.SendMessage("OnPress", false);
			Engine.Run(0.6f, DT);
			Assert.False(_player.m_IsBending);

			// A finger held left of the stick's centre steers left.
			Engine.SetTouches(new Touch { fingerId = 0, position = new Vector2(100f, 100f) });
			Engine.Run(1f, DT);
			Assert.Equal(EOffSetX.LEFT, input.m_thumbstickHUD.m_moveDirection);
			Assert.True(_player.m_OffsetSplineX < -1f);
		}

		[Fact]
		public void TiltingThePhoneSteersAndASwipeUpJumps()
		{
			ApplicationFactory.GetInputSetting().m_inputType = EInputType.TILTING;
			StartGame(RuntimePlatform.Android);
			Assert.NotNull(_player.GetComponent<PlayerPhoneInput>());
			Engine.Run(3f, DT);
			// Tilting with x at -0.5 steers left within a second; (0, -1, 0) then holds the phone
			// level again.
			Engine.SetAcceleration(new Vector3(-0.5f, -0.8f, 0f));
			Engine.Run(1f, DT);
			Assert.True(_player.m_OffsetSplineX < -1f);
			Engine.SetAcceleration(new Vector3(0f, -1f, 0f));
			// A finger moving 200 pixels up over one frame and then lifted is read as a swipe up.
			Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(900f, 200f) });
			Engine.Step(DT);
			Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(900f, 400f) });
			Engine.Step(DT);
			Engine.SetTouches();
			Engine.Step(DT);
			Assert.Contains("JUMP:" + _player.GetInstanceID(), _events);
		}

		[Fact]
		public void RidingThroughNutsAndScoreItemsAddsThemToTheScore()
		{
			StartGame();
			// Twenty-five seconds on the placeholder road collect some nuts and score items.
			Engine.Run(25f, DT);
			uint nuts = _game.m_coinCount;
			int items = _game.m_scoreItemScore;
			Assert.True(nuts > 0 && items > 0, "nuts " + nuts + ", items " + items);
			// Each ordinary nut raises COIN_COLLECTED with 1.
			Assert.Equal((int)nuts, _events.FindAll(e => e == "COIN_COLLECTED:1").Count);
			// The score is the items times their value plus 250 per nut: 4 items worth 100 and 10
			// nuts make 400 + 2500 = 2900.
			Assert.Equal(items * _game.m_scoreItemScoreValue + (int)nuts * 250, (int)_game.m_score);

			// A red nut counts three; an energy can refills thirty.
			Place<ItemCoin>(Vector3.zero).m_coinType = ItemCoin.ENutCoinType.ENCT_3;
			// Energy is lowered by 50 before the can is placed.
			_player.m_playerEnergy.ConsumeEnergy(50f);
			float energy = Energy;
			Place<ItemEnergy>(Vector3.zero);
			Engine.Step(DT);
			Assert.Equal(nuts + 3, (uint)_game.m_coinCount);
			Assert.Equal(energy + ItemEnergy.ENERGY_PER_CAN, Energy, 0);
		}

		[Fact]
		public void PowerUpsProtectTheRiderForTheirTime()
		{
			StartGame();
			Engine.Run(2f, DT);
			ItemPlacementManager placer = _level.m_itemPlacementManager;
			// Armor for 5 seconds, picked up on the next step.
			Place<ItemArmor>(Vector3.zero).Initialize(placer, null, 5f);
			Engine.Step(DT);
			Assert.True(_player.m_IsInvincible);
			Assert.Contains("INVINCIBLE_EFFECT_ON", _events);
			Assert.Equal("InvinciblePlayer", LayerMask.LayerToName(_player.m_PlayerCollider.gameObject.layer));
			uint nuts = _game.m_coinCount;
			// While invincible, a deadly obstacle that can be smashed doesn't kill the rider and,
			// once smashed, adds at least 5 nuts.
			HitObstacle(ObstacleInfo.ECollideResult.ECR_DIE, true);
			Engine.Run(1f, DT);
			Assert.False(_player.m_isDead);
			Assert.Contains("GENERATE_ITEMS_ON_SMASHED", _events);
			Assert.True(_game.m_coinCount >= nuts + 5);
			// 1 + 4.2 s is past the 5 s armor, so the rider and its collider layer are back to
			// normal.
			Engine.Run(4.2f, DT);
			Assert.False(_player.m_IsInvincible);
			Assert.Equal("PlayerCollider", LayerMask.LayerToName(_player.m_PlayerCollider.gameObject.layer));

			Place<ItemMagnet>(Vector3.zero).Initialize(placer, null, 5f);
			Engine.Step(DT);
			Assert.True(_player.m_HasCoinMagnet);
			nuts = _game.m_coinCount;
			ItemCoin pulled = Place<ItemCoin>(6f * _player.transform.right);
			pulled.m_gameDifficultyInfo = _game.m_difficultyInfo;
			Engine.Run(1f, DT);
			Assert.Equal(nuts + 1, (uint)_game.m_coinCount);

			Place<ItemFastForward>(Vector3.zero).Initialize(placer, null, 5f);
			Engine.Step(DT);
			Assert.True(_player.m_IsFastForward);
			Assert.Equal(Player.ESafetyType.EST_ALL, _player.m_safetyType);
			Engine.Run(1f, DT);
			// Fast forward runs at 1.5 times speed on the safe road spline.
			Assert.Equal(1.5f, Time.timeScale, 2);
			Assert.Same(_level.GetMainBlockPath().m_safeRoadSpline, _player.m_playerRoadSpline);
			// Five seconds after pick-up every effect is off; a further second brings the time
			// scale back under 1.1 and the rider back on the normal road spline.
			Engine.Run(4.2f, DT);
			Assert.False(_player.m_IsFastForward || _player.m_IsPassThrough || _player.m_HasCoinMagnet);
			Engine.Run(1f, DT);
			Assert.True(Time.timeScale < 1.1f);
			Assert.Same(_level.GetMainBlockPath().m_roadSpline, _player.m_playerRoadSpline);
		}

		[Fact]
		public void TheFastStartBoosterRunsForAMinuteOfRealTimeAtDoubleSpeed()
		{
			StartGame();
			EMTBEvent.SendEvent(EMTBEventType.BROOSTER_FAST_START_ACTIVATE);
			Assert.True(_player.m_IsFastStart && _player.m_IsInvincible && _player.m_HasCoinMagnet);
			Assert.True(ApplicationFactory.GetLocalPlayerProfile().IsBroosterActivated(BroosterInfo.EBroosterType.EBT_FAST_START));
			// At 59 seconds the booster still holds double speed, invincibility and the magnet;
			// 1.5 seconds later all three are off.
			Engine.Run(59f, 0.1f);
			Assert.Equal(2f, Time.timeScale, 2);
			Assert.True(_player.m_IsFastStart && _player.m_IsInvincible && _player.m_HasCoinMagnet);
			Engine.Run(1.5f, 0.1f);
			Assert.False(_player.m_IsFastStart || _player.m_IsInvincible || _player.m_HasCoinMagnet);
			Assert.Contains("INVINCIBLE_EFFECT_OFF", _events);
		}

		[Fact]
		public void ObstaclesHurtThenKillAndASecondChanceRevivesTheRun()
		{
			StartGame();
			Engine.Run(2f, DT);
			float energy = Energy;
			// Riding alone drains 2.5 energy over 2 seconds, 1.25 a second.
			Engine.Run(2f, DT);
			Assert.Equal(energy - 2.5f, Energy, 1);

			energy = Energy;
			// A hurting obstacle takes 25 energy and gives about a second of pass-through; the
			// rider lives.
			HitObstacle(ObstacleInfo.ECollideResult.ECR_HURT);
			Assert.Equal(energy - 25f, Energy, 1);
			Assert.Contains("PLAYER_HURT:" + _player.GetInstanceID(), _events);
			Assert.True(_player.m_IsPassThrough);
			Engine.Run(1.1f, DT);
			Assert.False(_player.m_IsPassThrough);
			Assert.False(_player.m_isDead);

			// With a second chance granted, a death shows the second chance button within 2.1
			// seconds.
			ApplicationFactory.GetLocalPlayerProfile().SetBroosterReward(BroosterInfo.EBroosterType.EBT_SECOND_CHANCE);
			HitObstacle(ObstacleInfo.ECollideResult.ECR_DIE);
			Assert.Contains("BIKE_DEAD:" + _player.GetInstanceID(), _events);
			Assert.True(_player.m_isDead);
			Engine.Run(2.1f, DT);
			GameObject secondChance = ((Component)GetField(_hud.m_broosterButtonPanels, "_secondChanceBroosterButtonCallBack")).gameObject;
			Assert.True(secondChance.activeInHierarchy);
			Engine.Run(2f, DT);
			// Pressing it revives the rider, and 3.5 seconds later the run is going with energy
			// between 40 and 50.
			secondChance.SendMessage("OnPress", true);
			secondChance.SendMessage("OnPress", false);
			Assert.False(_player.m_isDead);
			Assert.Equal(_player.m_playerEnergy.m_currentRealEnergy, Energy);
			Engine.Run(3.5f, DT);
			Assert.Equal(GameManager.EState.RUN, _game.m_gameManagerState);
			Assert.True(Energy > 40f && Energy < 50f, "energy " + Energy);

			// Without a second chance the run ends and the summary follows.
			_player.m_playerEnergy.ConsumeEnergy(1000f);
			Engine.Step(DT);
			Assert.True(_player.m_isDead);
			Engine.Run(2.2f, DT);
			Assert.Equal(GameManager.EState.END, _game.m_gameManagerState);
			Assert.Contains("GAME_CONTINUE_TIMEOUT", _events);
			Assert.Equal((int)_game.m_score, ApplicationFactory.GetLocalScore().GetLocalHighScore());
			Engine.Run(2.2f, DT);
			Assert.Equal("NewScoreSummary", Application.loadedLevelName);
		}

		[Fact]
		public void TrickTurnAndTutorialTriggersDriveTheRun()
		{
			StartGame();
			Engine.Run(2f, DT);
			Collider rider = _player.m_PlayerCollider;
			Collider ghost = _game.m_autoPlayer.m_PlayerCollider;
			TrickEvent area = new GameObject("TrickArea").AddComponent<TrickEvent>();
			area.m_eventTrigger = EEventTrigger.ENTER_TRICK_AREA;
			// Entering a trick area stops the rider from jumping.
			area.gameObject.SendMessage("OnTriggerEnter", rider);
			Assert.False(_player.m_CanJump);
			TrickEvent ramp = new GameObject("TrickStart").AddComponent<TrickEvent>();
			// The trick start reacts only to the player's collider; the ghost rider's collider
			// starts nothing.
			ramp.gameObject.SendMessage("OnTriggerEnter", ghost);
			Assert.DoesNotContain("BEGIN_TRICK_EVENT", _events);
			ramp.gameObject.SendMessage("OnTriggerEnter", rider);
			Engine.Run(1f, DT);
			// During the trick, time is frozen and the game asks for a jump; END_TRICK_EVENT lets
			// time run and allows jumping again.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(_player.IsDuringTrick());
			Assert.Equal("Jump Now!!", _game.m_eventRequestMessage);
			EMTBEvent.SendEvent(EMTBEventType.END_TRICK_EVENT);
			Engine.Run(1f, DT);
			Assert.True(Time.timeScale > 0.9f);
			Assert.False(_player.IsDuringTrick());
			Assert.True(_player.m_CanJump);

			InputTurnSplineDisabledEvent turn = new GameObject("TurnStart").AddComponent<InputTurnSplineDisabledEvent>();
			// A turn start holds the rider in a left-turn event with its request message; the
			// matching end trigger clears both.
			turn.gameObject.SendMessage("OnTriggerEnter", rider);
			Assert.True(_player.m_stillInTurningLeftEvent);
			Assert.Equal("Turn Left Now!!", _game.m_eventRequestMessage);
			InputTurnSplineDisabledEvent turnEnd = new GameObject("TurnEnd").AddComponent<InputTurnSplineDisabledEvent>();
			turnEnd.m_eventTrigger = EEventTrigger.END;
			turnEnd.gameObject.SendMessage("OnTriggerEnter", rider);
			Assert.False(_player.m_stillInTurningLeftEvent);
			Assert.Null(_game.m_eventRequestMessage);

			TriggerCheckPointEvent jumping = new GameObject("Jumping").AddComponent<TriggerCheckPointEvent>();
			jumping.m_checkPointName = TriggerCheckPointEvent.ECheckPointName.ECPN_JUMPING;
			jumping.m_tutorialStep = ETutorialSteps.START_TEACH_JUMPING;
			// A jumping checkpoint in tutorial mode pauses the run with time frozen until Space is
			// pressed.
			jumping.gameObject.SendMessage("OnTriggerEnter", rider);
			Engine.Run(1f, DT);
			Assert.True(_level.IsCheckPointModeEnabled());
			Assert.Equal(GameManager.EState.PAUSE, _game.m_gameManagerState);
			Assert.Equal(0f, Time.timeScale);
			Engine.SetKey(KeyCode.Space, true);
			Engine.Step(DT);
			Engine.SetKey(KeyCode.Space, false);
			Engine.Step(DT);
			Assert.Equal(GameManager.EState.RUN, _game.m_gameManagerState);
			TriggerCheckPointEvent finish = new GameObject("Finish").AddComponent<TriggerCheckPointEvent>();
			finish.m_checkPointName = TriggerCheckPointEvent.ECheckPointName.ECPN_FINISH;
			finish.m_eventTrigger = EEventTrigger.END;
			// The finish checkpoint ends checkpoint mode and raises the tutorial's success event;
			// no nuts are counted in this run.
			finish.gameObject.SendMessage("OnTriggerEnter", rider);
			Assert.False(_level.IsCheckPointModeEnabled());
			Assert.Contains("TURTORIAL_SUCCESSFUL", _events);
			Assert.Equal(0u, (uint)_game.m_coinCount);
		}

		[Fact]
		public void ElephantsChargeDownTheLanesWhileSpawning()
		{
			// An environment table with one Grass_Field entry, weight 100 for Forest_Flat, so the
			// road comes to an elephant block.
			StartGame(environmentXml: "<Table><Row><Data>StartEnvironmentData</Data></Row><Row><Data>Name</Data><Data>Grass_Field</Data></Row>" +
				"<Row><Data>Forest_Flat</Data><Data>100</Data></Row><Row><Data>EndEnvironmentData</Data></Row></Table>");
			BlockPath road = _level.GetMainBlockPath();
			// Steps up to 1000 frames, 20 seconds, until the newest block on the main path is of
			// the elephant category.
			for (int i = 0; i < 1000 && road.m_lastInstanceBlock.m_blockCategory != BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT; i++)
			{
				Engine.Step(DT);
			}
			// God mode keeps the rider alive among the elephants.
			_player.m_playerEnergy.m_godMode = true;
			EMTBEvent.SendEvent(EMTBEventType.ELEPHANT_START_SPAWN);
			Engine.Run(6f, DT);
			ElephentBehaviour[] elephants = UnityEngine.Object.FindObjectsOfType<ElephentBehaviour>();
			Assert.NotEmpty(elephants);
			foreach (ElephentBehaviour elephant in elephants)
			{
				// Every elephant moves against the road's direction near its end, and moves at
				// more than 1 unit per second.
				Assert.True(Vector3.Dot(elephant.m_moveDirection, road.m_roadSpline.GetTangent(road.m_roadSpline.m_nodeCount - 2)) < 0f);
				Assert.True(elephant.GetComponent<Rigidbody>().velocity.magnitude > 1f);
			}
			EMTBEvent.SendEvent(EMTBEventType.ELEPHANT_STOP_SPAWN);
			// After ELEPHANT_STOP_SPAWN the count of elephants doesn't grow.
			int spawned = UnityEngine.Object.FindObjectsOfType<ElephentBehaviour>().Length;
			Engine.Run(3f, DT);
			Assert.True(UnityEngine.Object.FindObjectsOfType<ElephentBehaviour>().Length <= spawned);
		}

		[Fact]
		public void AFriendsGhostRidesCloseToTheirScoreAndLeavesOncePassed()
		{
			// An earlier test's reset may have taken the factory's leaderboard object: the run gets
			// one made as the factory makes it, holding the friend's board.
			Fenrivel.Online.OnlineLeaderboardManager leaderboard = new GameObject("FacebookManager").AddComponent<Fenrivel.Online.OnlineLeaderboardManager>();
			// The manager is set into the factory's static field by reflection, so the game scene
			// uses it.
			leaderboard.Initialize(ApplicationFactory.GetGameOnlineManager(), ApplicationFactory.GetAWSElasticBeanStalk());
			typeof(ApplicationFactory).GetField("_facebookLeaderboardManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, leaderboard);
			StartGame();
			int value = _game.m_scoreItemScoreValue;
			// The friend's score is worth 6000 score items at the current item value.
			int target = 6000 * value;
			// Set after StartGame, once the manager has been woken.
			SetField(leaderboard, "_currentWeekLeaderboard", new FriendsBoard(target));
			AutoPlayer ghost = _game.m_autoPlayer;
			Engine.Run(21f, DT);
			Assert.Equal(AutoPlayerManager.EState.ES_NO_AUTOPLAYER, _game.m_autoPlayerManager.GetState());

			// The ghost starts only while the score is 1.25 to 0.5 units (60 score items) short.
			foreach (int shortOf in new[] { 30, 76, 60 })
			{
				// Sets the item score so the total is shortOf items under the friend, counting
				// nuts as 250 each in item units. With an item value of 100 and 8 nuts, 8 * 250 /
				// 100 = 20, so the item score becomes 6000 - 60 - 20 = 5920 and the score 592000 +
				// 2000 = 594000, which is 60 items short.
				_game.m_scoreItemScore = 6000 - shortOf - (int)(uint)_game.m_coinCount * 250 / value;
				Engine.Step(DT);
				Assert.Equal(shortOf == 60, ghost.gameObject.activeSelf);
			}
			// The ghost aims at the friend's score.
			Assert.Equal(target, _game.m_autoPlayerManager.GetNextScore());
			Engine.Run(2f, DT);
			Assert.True(ghost.m_isMoving);
			// Two seconds later the ghost is moving at the player's speed.
			Assert.Equal(_player.m_Speed, ghost.m_Speed, 0);
			// The player's trick, sent as the trick manager sends it, plays on the player alone.
			int playTrick = Animator.StringToHash("PlayTrick");
			EMTBEvent.SendEvent(EMTBEventType.PLAY_TRICK, (int)Fenrivel.Trick.ETrick.TRICK7);
			Assert.Equal((int)Fenrivel.Trick.ETrick.TRICK7, _player.m_PlayerAnimator.GetInteger(playTrick));
			Assert.Equal(0, ghost.m_PlayerAnimator.GetInteger(playTrick));

			// At the friend's score the ghost manager waits, and the ghost is gone within 1000
			// frames.
			_game.m_scoreItemScore = 6000 - (int)(uint)_game.m_coinCount * 250 / value;
			Engine.Step(DT);
			Assert.Equal(AutoPlayerManager.EState.ES_WAIT, _game.m_autoPlayerManager.GetState());
			for (int i = 0; i < 1000 && ghost.gameObject.activeSelf; i++)
			{
				Engine.Step(DT);
			}
			Assert.False(ghost.gameObject.activeSelf);
			Assert.True(_player.m_currentStartIndexOnSpline > 0);
		}

		[Fact]
		public void MudSlowsAnUnprotectedRiderWithItsBeastUntilItRidesOut()
		{
			StartGame();
			Engine.Run(3f, DT);
			GameObject mud = new GameObject("Mud");
			mud.SetActive(false);
			// The mud object is built inactive so its beast prefab is set before it wakes.
			Fenrivel.AoE.MudAoE aoe = mud.AddComponent<Fenrivel.AoE.MudAoE>();
			aoe.m_beastPrefab = Prefab("MudBeast", typeof(Fenrivel.AoE.MudBeast)).GetComponent<Fenrivel.AoE.MudBeast>();
			mud.SetActive(true);
			// Entering mud slows the rider to MUD_SPEED_RATIO, and a second of staying in it
			// leaves one mud beast.
			mud.SendMessage("OnTriggerEnter", _player.m_PlayerCollider);
			Assert.Equal(MudEffect.MUD_SPEED_RATIO, _player.m_SpeedModifier);
			for (int i = 0; i < 50; i++)
			{
				mud.SendMessage("OnTriggerStay", _player.m_PlayerCollider);
				Engine.Step(DT);
			}
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Fenrivel.AoE.MudBeast>());
			Assert.Equal(MudEffect.MUD_SPEED_RATIO, _player.m_SpeedModifier);
			// After MUD_DURATION the speed is back to 1 and the beast is gone.
			Engine.Run(MudEffect.MUD_DURATION + 0.1f, DT);
			Assert.Equal(1f, _player.m_SpeedModifier);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Fenrivel.AoE.MudBeast>());

			// With an invincibility effect on, entering mud leaves the speed at 1.
			_player.ApplyGameEffect(new InvincibleEffect(_player.m_PlayerCollider, _player.m_FrontWheelCollider, _player.m_RearWheelCollider,
				null, null, 5f, false, new Dictionary<ItemCoin.ENutCoinType, int>(), null));
			mud.SendMessage("OnTriggerEnter", _player.m_PlayerCollider);
			Assert.Equal(1f, _player.m_SpeedModifier);
		}

		[Fact]
		public void SkillsAndOwnedTricksComeFromTheSaveFile()
		{
			// A save file with 3 skill coins and one purchased trick entry; the manager reads it
			// when added.
			File.WriteAllText(Path.Combine(Engine.PersistentDataPath, "skills.json"), "{\"SkillCoin\":3,\"PurchasedTricks\":[2]}\n");
			GameObject go = new GameObject("GameManager");
			SkillManager skills = go.AddComponent<SkillManager>();
			Assert.True(skills.OwnThisTrick(Trick.ETrick.TRICK2));
			Assert.True(skills.OwnThisTrick(Trick.ETrick.TRICK6));
			Assert.False(skills.OwnThisTrick(Trick.ETrick.TRICK1));

			Dictionary<ItemCoin.ENutCoinType, int> ratio = new Dictionary<ItemCoin.ENutCoinType, int>();
			int multiply;
			// The coin skill gives a ratio of 100 for ENCT_2 both before and after the first
			// frame, with a multiplier of 1.
			skills.GetCoinSkillInfo(out multiply, ratio);
			Assert.Equal(100, ratio[ItemCoin.ENutCoinType.ENCT_2]);
			Engine.Step(DT);
			skills.GetCoinSkillInfo(out multiply, ratio);
			Assert.Equal(100, ratio[ItemCoin.ENutCoinType.ENCT_2]);
			Assert.Equal(1, multiply);

			// Destroying the manager and stepping a frame writes the skill file back with the same
			// values.
			UnityEngine.Object.Destroy(go);
			Engine.Step(DT);
			Assert.Contains("\"SkillCoin\":3", File.ReadAllText(Path.Combine(Engine.PersistentDataPath, "skills.json")));
			Assert.Contains("\"PurchasedTricks\":[2]", File.ReadAllText(Path.Combine(Engine.PersistentDataPath, "skills.json")));
		}
	}
}
