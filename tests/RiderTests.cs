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
	public class RiderTests
	{
		private const float DT = 0.02f;

		/// <summary>
		/// Stands in for the physics: holds the body on the road and sends the trigger message of
		/// each pick-up it reaches.
		/// </summary>
		private class PhysicsStandIn : MonoBehaviour
		{
			void Update()
			{
				Rigidbody body = GetComponent<Rigidbody>();
				float road = GetComponent<BasePlayer>().m_currentSplinePosition.y;
				if (body.position.y < road)
				{
					transform.position = new Vector3(body.position.x, road, body.position.z);
					body.velocity = new Vector3(body.velocity.x, Mathf.Max(0f, body.velocity.y), body.velocity.z);
				}
				Collider collider = GetComponentInChildren<CapsuleCollider>();
				foreach (ItemBase item in UnityEngine.Object.FindObjectsOfType<ItemBase>())
				{
					if ((item.transform.position - transform.position).sqrMagnitude < 2f)
					{
						item.gameObject.SendMessage("OnTriggerEnter", collider);
					}
				}
			}
		}

		private readonly List<string> _events = new List<string>();
		private GameManager _game;
		private Player _player;
		private LevelConstructor _level;
		private HUDManager _hud;

		public RiderTests()
		{
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-rider-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.SetScreen(1280, 720);
			string[] layers = { "PlayerGround", "PlayerObstacle", "NoPassObstacle", "TriggerEvent", "InvincibleHelper", "InactiveInvincibleHelper", "Item", "PlayerCollider", "WheelMeshCollider", "InvinciblePlayer" };
			for (int i = 0; i < layers.Length; i++)
			{
				Engine.SetLayerName(9 + i, layers[i]);
			}
			GameSceneFactory.ClearAllObjects();
			EventMonoBehavior recorder = new GameObject("Recorder").AddComponent<EventMonoBehavior>();
			foreach (EMTBEventType type in Enum.GetValues(typeof(EMTBEventType)))
			{
				EMTBEventType t = type;
				recorder.RegisterCallBackForEvent(() => _events.Add(t.ToString()), t);
				recorder.RegisterCallBackForIntEvent(i => _events.Add(t + ":" + i), t);
			}
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		private static object GetField(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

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
			for (Type t = behaviour.GetType(); t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(behaviour) != null)
					{
						continue;
					}
					if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
					{
						f.SetValue(behaviour, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					}
					else if (ft == typeof(GameObject) || ft == typeof(Transform))
					{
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

		private static GameObject Prefab(string name, params Type[] components)
		{
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			foreach (Type type in components)
			{
				prefab.AddComponent(type);
			}
			Engine.MarkAsPrefab(prefab);
			return prefab;
		}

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
			rider.m_FrontWheel.gameObject.AddComponent<MeshRenderer>();
			rider.m_PlayerCollider.gameObject.layer = LayerMask.NameToLayer("PlayerCollider");
			go.AddComponent<PhysicsStandIn>();
			return rider;
		}

		/// <summary>
		/// Builds the game scene and runs it through the start countdown.
		/// </summary>
		private void StartGame(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string environmentXml = null)
		{
			Engine.Platform = platform;
			if (environmentXml != null)
			{
				Engine.RegisterResource("XML/test_environment_data", new TextAsset(environmentXml));
			}
			GameObject scene = new GameObject("Scene");
			scene.SetActive(false);
			GameObject uiCamera = Child(scene, "UI Camera");
			uiCamera.AddComponent<UnityEngine.Camera>();
			uiCamera.AddComponent<UICamera>();

			GameObject levelObject = Child(scene, "LevelConstructor");
			ItemPlacementManager items = levelObject.AddComponent<ItemPlacementManager>();
			items.m_coinPrefabs = Prefab("Nut", typeof(SphereCollider), typeof(ItemCoin)).transform;
			items.m_scoreItemPrefab = Prefab("ScoreItem", typeof(SphereCollider), typeof(ItemScore)).transform;
			items.m_energyItemPrefab = Prefab("Energy", typeof(SphereCollider), typeof(ItemEnergy)).transform;
			_level = levelObject.AddComponent<LevelConstructor>();
			_level.m_debugBlockGroupList = PlaceholderBlockBuilder.BuildBlockGroups();
			_level.m_startupBlockList = new[] { PlaceholderBlockBuilder.BuildStartupBlock() };
			_level.m_startupBlockGroupList = new[] { PlaceholderBlockBuilder.BuildStartupBlockGroup() };
			_level.m_obstacleTable = PlaceholderBlockBuilder.BuildObstacleTable();
			Fill(_level);

			_player = Rider<Player>(scene, "Player", p =>
			{
				p.m_frontWheelHitParticleFXPrefab = Prefab("WheelHit", typeof(ParticleSystem));
				p.m_rearWheelHitParticleFXPrefab = p.m_frontWheelHitParticleFXPrefab;
			});
			_player.gameObject.tag = "Player";
			GameObject gameObject = Child(scene, "GameManager");
			gameObject.tag = "GameManager";
			gameObject.AddComponent<SkillManager>();
			_game = gameObject.AddComponent<GameManager>();
			_game.m_levelConstructor = _level;
			_game.m_tutorialDisabled = true;
			_game.m_player = _player;
			Child(_player.gameObject, "Bike").AddComponent<BikeCustomization>().SetElement(EPart.BIKE_FRAME, "Bike_Default_Frame_Bike");
			_game.m_autoPlayer = Rider<AutoPlayer>(scene, "AutoPlayer");
			GameObject elephant = Prefab("Elephant", typeof(Rigidbody), typeof(BoxCollider), typeof(ElephentBehaviour));
			_game.m_elephentPrefab = Fill(elephant.GetComponent<ElephentBehaviour>());
			_game.m_elephentPrefab.m_screamClips = new[] { AudioClip.Create("Scream", 44100, 1, 44100, false) };
			SetField(_game, "_patternPackFileName", "test_pattern_pack");
			Fill(_game);
			_hud = Fill(Child(scene, "HUDManager").AddComponent<HUDManager>());
			UnityEngine.Object.DestroyImmediate(_hud.m_trickButtonPanel.gameObject);
			_hud.m_trickButtonPanel = null;

			PlayerInputManager input = _player.gameObject.AddComponent<PlayerInputManager>();
			SetField(input, "_gameManager", _game);
			SetField(input, "_hudManager", _hud);
			Fill(input);

			scene.SetActive(true);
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

		private T Place<T>(Vector3 offset) where T : ItemBase
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.position = _player.transform.position + offset;
			go.AddComponent<SphereCollider>().isTrigger = true;
			return go.AddComponent<T>();
		}

		private bool Landed { get { return _events.Contains("BIKE_LAND:" + _player.GetInstanceID()); } }

		[Fact]
		public void TheKeyboardSteersSideStepsJumpsAndDucksTheRider()
		{
			StartGame();
			Assert.NotNull(_player.GetComponent<PlayerPCInput>());
			Engine.Run(3f, DT);
			Engine.SetKey(KeyCode.RightArrow, true);
			Engine.Run(1f, DT);
			Assert.Contains("TURN_RIGHT", _events);
			Assert.True(_player.m_OffsetSplineX > 1f);
			Engine.Run(2f, DT);
			Assert.Equal(_player.m_MaxOffsetSplineX, _player.m_OffsetSplineX, 2);
			Engine.SetKey(KeyCode.RightArrow, false);
			Engine.SetKey(KeyCode.Z, true);
			Engine.Step(DT);
			Engine.SetKey(KeyCode.Z, false);
			Engine.Run(1f, DT);
			Assert.Equal(0f, _player.m_OffsetSplineX, 2);

			_events.Clear();
			Engine.SetKey(KeyCode.Space, true);
			Engine.Step(DT);
			Engine.SetKey(KeyCode.Space, false);
			Assert.Contains("JUMP:" + _player.GetInstanceID(), _events);
			float top = 0f;
			for (int i = 0; i < 100 && !Landed; i++)
			{
				Engine.Step(DT);
				top = Mathf.Max(top, _player.m_HeightFromGround);
				Assert.False(_player.m_HeightFromGround > 0.5f && _player.m_CanJump);
			}
			Assert.InRange(top, 1f, 1.6f);
			Assert.True(Landed);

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
			ApplicationFactory.GetInputSetting().m_inputType = EInputType.HUD;
			StartGame(RuntimePlatform.Android);
			PlayerInputManager input = _player.GetComponent<PlayerInputManager>();
			Assert.NotNull(_player.GetComponent<PlayerPhoneHUDInput>());
			Engine.Run(3f, DT);
			Fenrivel.HUD.ButtonCallBack jump = (Fenrivel.HUD.ButtonCallBack)GetField(input.m_jumpAndDuckButtons, "_jumpButton");
			Fenrivel.HUD.ButtonCallBack duck = (Fenrivel.HUD.ButtonCallBack)GetField(input.m_jumpAndDuckButtons, "_duckButton");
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
	}
}
