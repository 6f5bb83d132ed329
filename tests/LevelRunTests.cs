/*
 * Drives level generation outside the full game. A test behaviour stands in for the game's
 * information, auto-player and skill interfaces and builds the environment and difficulty managers
 * from the test data files. Each frame it moves a point rider along the main road spline while the
 * level constructor adds blocks ahead and drops old ones. StartRun assembles the objects inactive,
 * wires them, then activates them and steps one frame so their start-up runs. Tests check the
 * built blocks, the environment pattern and difficulty over time, the category weights, and how
 * the loaders reject malformed rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Fenrivel.Enviroment;
using Fenrivel.Events;
using Fenrivel.Items;
using Fenrivel.Host;
using Fenrivel.Level;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// A run as GameManager drives it (Start, OnNewEnvironment, the RUN state of Update), with the
	/// shipped data files and the placeholder blocks; the rider is a point moved one spline node
	/// per frame.
	/// </summary>
	[Collection("Engine")]
	public class LevelRunTests
	{
		/// <summary>
		/// Answers most game-information queries with fixed values. Played time, distance and rider
		/// position come from its own fields, and the level index and combo limit come from the
		/// environment manager. The level code therefore reacts only to what the tests change.
		/// </summary>
		private class RunDriver : EventMonoBehavior, IGameInformation, IAutoPlayerController, ISkillManager
		{
			public LevelConstructor m_levelConstructor;
			public EnvironmentManager m_environment;
			public GameDifficultyManager m_difficulty;
			/// <summary>
			/// Each NEW_ENVIRONMENT event adds one "category:level" entry, for example
			/// "FOREST_FLAT:0"; tests read the environment pattern from it.
			/// </summary>
			public List<string> m_environmentLog = new List<string>();
			/// <summary>
			/// Update does nothing until a test sets this, so the built level can be checked before
			/// the rider moves.
			/// </summary>
			public bool m_running;
			/// <summary>
			/// Seconds of play: Update adds each frame's delta, and tests also set it directly to
			/// jump the environment and difficulty timers.
			/// </summary>
			public float m_played;
			public Vector3 m_riderPosition;

			/// <summary>
			/// Runs when StartRun activates this object, before the first step in which the Start
			/// methods run, so the constructor has its information sources by then.
			/// </summary>
			void Awake()
			{
				m_levelConstructor.SetGameInformation(this);
				m_levelConstructor.SetAutoPlayerController(this);
			}

			/// <summary>
			/// The callback is registered first and the difficulty manager is loaded, reset and
			/// handed to the constructor before the environment is reset, since OnNewEnvironment
			/// uses both. After StartRun the log already holds FOREST_FLAT:0.
			/// </summary>
			void Start()
			{
				InitializeEventClient();
				RegisterCallBackForEvent(OnNewEnvironment, EMTBEventType.NEW_ENVIRONMENT);
				m_environment = new EnvironmentManager(this, m_levelConstructor, transform, this);
				m_difficulty = new GameDifficultyManager(this, this);
				m_difficulty.LoadXML("test_difficulty_data");
				m_levelConstructor.SetGameDifficultyInfo(m_difficulty);
				m_difficulty.Reset();
				m_environment.LoadPackXML("test_pattern_pack");
				m_environment.LoadXML("test_environment_data");
				m_environment.Reset();
				m_levelConstructor.SetEnvironmentManager(m_environment);
			}

			/// <summary>
			/// The constructor gets the new environment first. The difficulty level is then taken
			/// from the current pattern entry, its difficulty info is passed on, and the pair is
			/// logged.
			/// </summary>
			void OnNewEnvironment()
			{
				m_levelConstructor.SetNewEnvironment(m_environment.GetCurrentEnvironmentInfo());
				EnvironmentPatternInfo.PatternInfoEntry entry;
				m_environment.GetCurrentEnvironmentPatternInfoEntry(out entry);
				m_difficulty.m_currentDifficultyLevel = entry.m_difficultyLevel;
				m_levelConstructor.SetNewDifficultyLevel(m_difficulty.GetDifficultyInfo(entry.m_difficultyLevel));
				m_environmentLog.Add(entry.m_categoryType + ":" + m_difficulty.m_currentDifficultyLevel);
			}

			void Update()
			{
				if (!m_running)
				{
					return;
				}
				// Once the rider's block index is above 1, one block is added ahead and the oldest
				// is removed. In the test below this keeps the path between 2 and 14 blocks.
				if (m_levelConstructor.GetCurrentBlockIndex() > 1)
				{
					m_levelConstructor.AddNewBlockThenRemoveLastBlock();
				}
				BikePlayer.RoadSpline road = m_levelConstructor.GetMainBlockPath().m_roadSpline;
				// The rider advances one node per frame, to the node after the one nearest its
				// position. The index is clamped to the last node, so a rider at node count minus
				// 1 stays there.
				int index = Math.Min(Nearest(road, m_riderPosition) + 1, road.m_nodeCount - 1);
				m_riderPosition = road.GetPoint(index);
				// Tells the constructor the rider's node on the main spline.
				m_levelConstructor.m_currentPointIndex = index;
				m_played += Time.deltaTime;
				// The environment manager is advanced after the played time is updated, so its
				// timers see this frame's time.
				m_environment.Update();
			}

			/// <summary>
			/// Linear search for the node with the smallest squared distance. Ties keep the lower
			/// index, and a spline with one node gives 0.
			/// </summary>
			static int Nearest(BikePlayer.RoadSpline road, Vector3 position)
			{
				int nearest = 0;
				for (int i = 1; i < road.m_nodeCount; i++)
				{
					if ((road.GetPoint(i) - position).sqrMagnitude < (road.GetPoint(nearest) - position).sqrMagnitude)
					{
						nearest = i;
					}
				}
				return nearest;
			}

			public float m_playedTime { get { return m_played; } }
			public IGameDifficultyInfo m_difficultyInfo { get { return m_difficulty; } }
			public ISkillManager m_skillManager { get { return this; } }
			/// <summary>
			/// Distance grows by ten per second of play, matching the fixed speed of 10.
			/// </summary>
			public float m_totalDistance { get { return m_played * 10; } }
			public ObscuredUInt m_coinCount { get { return 0; } }
			public string m_eventRequestMessage { get { return null; } }
			public float m_speed { get { return 10; } }
			public int m_speedUpAccelator { get { return 0; } }
			public float m_energyValue { get { return 100; } }
			public float m_energyPercentage { get { return 1; } }
			public List<Trick.ETrick> m_availableTricks { get { return new List<Trick.ETrick>(); } }
			public float m_trickDurationMax { get { return 1; } }
			public float m_extraEnergy { get { return 0; } }
			public uint m_playerLifeCount { get { return 1; } }
			public uint m_totalWrenchCounts { get { return 0; } }
			public int m_wrenchNumberToContinue { get { return 1; } }
			public ObscuredInt m_score { get { return 0; } }
			public int m_scoreItemScoreValue { get { return 150; } }
			public int m_coinItemScoreValue { get { return 250; } }
			public GameManager.EState m_gameManagerState { get { return GameManager.EState.RUN; } }
			public Vector3 m_currentTangentDirection { get { return Vector3.forward; } }
			public Vector3 m_currentPlayerPosition { get { return m_riderPosition; } }
			public bool m_isPausing { get { return false; } }
			public bool m_isPausedByInGameMenu { get { return false; } }
			public bool m_haveInvincibleEffect { get { return false; } }
			public bool m_haveFastStartEffect { get { return false; } }
			public bool m_changeLevelByScore { get { return false; } }
			public int m_gameLevelIndex { get { return m_environment.m_currentLevelIndex; } }
			public TutorialManager m_tutorialManager { get { return null; } }
			public AutoPlayerManager m_autoPlayerManager { get { return null; } }
			public int m_trickComboMax { get { return m_environment.m_currentTrickComboMax; } }
			public string m_debugString { get { return ""; } }
			public void SetAutoPlayerUserID(string userID, Texture picture) { }
			public void StartAutoPlayer() { }
			public void RemoveAutoPlayer(bool immediately) { }
			/// <summary>
			/// Skill queries return fixed small values; the coin query fills only ENCT_1, with
			/// weight 100.
			/// </summary>
			public void GetInvincibleSkillInfo(out float duration, out bool enableSmashedWrench, Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio) { duration = 5; enableSmashedWrench = false; }
			public void GetMagnetSkillInfo(out float duration, out int coinMultiply) { duration = 5; coinMultiply = 1; }
			public void GetCoinSkillInfo(out int coinMultiply, Dictionary<ItemCoin.ENutCoinType, int> coinsRatio) { coinMultiply = 1; coinsRatio[ItemCoin.ENutCoinType.ENCT_1] = 100; }
			public void GetTrickSkillInfo(out float duration, out int failedTimes, out float scoreMultiply) { duration = 1; failedTimes = 0; scoreMultiply = 1; }
			public void GetFastForwardSkillInfo(out float duration) { duration = 5; }
			public bool OwnThisTrick(Trick.ETrick trick) { return false; }
			public void PrintAllTricks() { }
		}

		/// <summary>
		/// Builds a one-component template object, marks it as a prefab for the engine while
		/// inactive, then reactivates it. It returns the transform for the item manager's prefab
		/// fields.
		/// </summary>
		private static Transform ItemPrefab<T>(string name) where T : Component
		{
			GameObject item = new GameObject(name);
			item.SetActive(false);
			item.AddComponent<T>();
			Engine.MarkAsPrefab(item);
			item.SetActive(true);
			return item.transform;
		}

		/// <summary>
		/// The game scene's level objects, started as on the first frame (GameManager.Start).
		/// </summary>
		private static RunDriver StartRun(string environmentXml = null)
		{
			// All of this is static engine state, so it is reset first. A table passed in is
			// registered after the reset under the name Start loads, so the run reads it in place
			// of the shipped one.
			Engine.Reset();
			if (environmentXml != null)
			{
				Engine.RegisterResource("XML/test_environment_data", new TextAsset(environmentXml));
			}
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fenrivel-level-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Engine.PersistentDataPath);
			// Layer names are assigned to numbers 9 to 15 in this order, so Item is 15.
			string[] layers = { "PlayerGround", "PlayerObstacle", "NoPassObstacle", "TriggerEvent", "InvincibleHelper", "InactiveInvincibleHelper", "Item" };
			for (int i = 0; i < layers.Length; i++)
			{
				Engine.SetLayerName(9 + i, layers[i]);
			}
			// A fixed random seed makes the block draws repeatable, which the exact environment
			// log and counts in the tests depend on.
			UnityEngine.Random.InitState(11);

			// Both objects stay inactive while their fields are set. The level object is activated
			// before the driver, whose Awake calls into the constructor.
			GameObject levelObject = new GameObject("LevelConstructor");
			levelObject.SetActive(false);
			ItemPlacementManager items = levelObject.AddComponent<ItemPlacementManager>();
			items.m_coinPrefabs = ItemPrefab<ItemCoin>("Coin");
			items.m_scoreItemPrefab = ItemPrefab<ItemScore>("ScoreItem");
			items.m_energyItemPrefab = ItemPrefab<ItemEnergy>("Energy");
			LevelConstructor level = levelObject.AddComponent<LevelConstructor>();
			level.m_debugBlockGroupList = PlaceholderBlockBuilder.BuildBlockGroups();
			level.m_startupBlockList = new[] { PlaceholderBlockBuilder.BuildStartupBlock() };
			level.m_startupBlockGroupList = new[] { PlaceholderBlockBuilder.BuildStartupBlockGroup() };
			level.m_tutorialBlockGroupList = new GameObject[0];
			level.m_obstacleTable = PlaceholderBlockBuilder.BuildObstacleTable();
			// Trick blocks come between 20 and 40 seconds of play.
			level.m_minPlayedTimeBeforeNextTrickBlock = 20;
			level.m_maxPlayedTimeBeforeNextTrickBlock = 40;

			GameObject driverObject = new GameObject("GameManager");
			driverObject.SetActive(false);
			RunDriver driver = driverObject.AddComponent<RunDriver>();
			driver.m_levelConstructor = level;
			levelObject.SetActive(true);
			driverObject.SetActive(true);
			// One step lets the Start methods run, so the first environment is in place when
			// StartRun returns.
			Engine.Step(0.02f);
			return driver;
		}

		private static int Count<T>() where T : Component
		{
			// Counts the live objects of that type the engine finds; used for spawned items.
			return UnityEngine.Object.FindObjectsOfType<T>().Length;
		}

		[Fact]
		public void TheLevelIsBuiltFromTheData()
		{
			RunDriver run = StartRun();
			Assert.Equal(new[] { "FOREST_FLAT:0" }, run.m_environmentLog);
			run.m_levelConstructor.Initialize();

			BlockPath path = run.m_levelConstructor.GetMainBlockPath();
			Assert.Equal(BlockInfo.EBlockCategory.STARTUP, path.m_firstInstanceBlock.m_blockCategory);
			// The main path must hold at least six blocks, and all of them must be active.
			Assert.True(path.m_activatedBlockCount >= 6, "blocks: " + path.m_activatedBlockCount);
			Assert.Equal(path.m_activatedBlockCount, path.GetTotalBlockCountBothActiveAndInactive());
			int nodes = 0;
			int obstacleBlocks = 0;
			for (int i = 0; i < path.m_activatedBlockCount; i++)
			{
				InstanceBlockInfo block = path.GetBlockInstance(i);
				nodes += block.m_points.Count;
				Assert.True(block.m_hasSpawnedObstacles);
				if (i > 0)
				{
					// Consecutive blocks must join: each block's begin matches the previous
					// block's end.
					Assert.Equal(path.GetBlockInstance(i - 1).m_prefabBlockInfo.m_end, block.m_prefabBlockInfo.m_begin);
				}
				// Blocks above SCORE_0 carry one ObstacleInfo per obstacle point, and SCORE_0
				// blocks carry none.
				if (block.m_difficulty > EDifficultyScore.SCORE_0)
				{
					obstacleBlocks++;
					Assert.Equal(block.m_obstaclePoints.Count, block.m_blockTransform.GetComponentsInChildren<ObstacleInfo>().Length);
				}
				else
				{
					Assert.Empty(block.m_blockTransform.GetComponentsInChildren<ObstacleInfo>());
				}
			}
			Assert.True(obstacleBlocks > 0);
			// The road spline is made of every block's points, so the node counts must add up.
			Assert.Equal(nodes, path.m_roadSpline.m_nodeCount);
			Assert.True(Count<ItemScore>() + Count<ItemCoin>() > 10, "items: " + (Count<ItemScore>() + Count<ItemCoin>()));
		}

		[Fact]
		public void TheRoadKeepsComingAndTheEnvironmentFollowsThePattern()
		{
			RunDriver run = StartRun();
			run.m_levelConstructor.Initialize();
			BlockPath path = run.m_levelConstructor.GetMainBlockPath();
			HashSet<InstanceBlockInfo> seen = new HashSet<InstanceBlockInfo>();
			InstanceBlockInfo firstBlock = path.m_firstInstanceBlock;
			run.m_running = true;
			// Steps a quarter second at a time until four environments are logged, with 200
			// seconds of played time as the bound.
			while (run.m_environmentLog.Count < 4 && run.m_played < 200)
			{
				Engine.Step(0.25f);
				Assert.InRange(path.GetTotalBlockCountBothActiveAndInactive(), 2, 14);
				seen.UnionWith(path.m_blockInstanceList);
			}

			// The fourth environment is logged before a block of its category is on the path, so
			// stepping goes on for up to 200 more frames until one appears.
			string category = run.m_environmentLog[3].Split(':')[0];
			for (int frame = 0; frame < 200 && !path.m_blockInstanceList.Exists(b => b.m_blockCategory.ToString() == category); frame++)
			{
				Engine.Step(0.25f);
			}

			// The first block has been replaced, which shows old blocks were removed.
			Assert.NotSame(firstBlock, path.m_firstInstanceBlock);
			Assert.True(seen.Count > 40, "blocks seen: " + seen.Count);
			Assert.Equal(new[] { "FOREST_FLAT:0", "FOREST_UPHILL:1", "FOREST_DOWNHILL:1" }, run.m_environmentLog.GetRange(0, 3));
			// The fourth entry may be either of two, depending on the random draw.
			Assert.Contains(run.m_environmentLog[3], new[] { "GRASS_FIELD_ELEPHANT:1", "CASTLE:2" });
			Assert.Equal(1.05f, run.m_environment.m_currentLevelTimeScale, 3);
			Assert.Contains(path.m_blockInstanceList, b => b.m_blockCategory.ToString() == category);
			// The bike speed must equal the speed of the fourth entry's difficulty level.
			Assert.Equal(run.m_difficulty.GetDifficultyInfo(int.Parse(run.m_environmentLog[3].Split(':')[1])).m_speed, run.m_difficulty.m_currentBikeSpeed);
		}

		[Fact]
		public void BlockCategoriesAreDrawnByTheEnvironmentWeights()
		{
			// The replacement table gives FOREST_FLAT weights of 80, 10 and 10 for flat, uphill
			// and downhill. About 80% of drawn blocks should therefore be flat, and the check
			// allows 60% to 95%.
			RunDriver run = StartRun("<Table><Row><Data>StartEnvironmentData</Data></Row>" +
				"<Row><Data>Name</Data><Data>Forest_Flat</Data><Data>Forest_UpHill</Data><Data>Forest_DownHill</Data></Row>" +
				"<Row><Data>Forest_Flat</Data><Data>80</Data><Data>10</Data><Data>10</Data></Row><Row><Data>EndEnvironmentData</Data></Row></Table>");
			run.m_levelConstructor.Initialize();
			BlockPath path = run.m_levelConstructor.GetMainBlockPath();
			HashSet<InstanceBlockInfo> seen = new HashSet<InstanceBlockInfo>();
			run.m_running = true;
			for (int frame = 0; frame < 400; frame++)
			{
				Engine.Step(0.02f);
				// Played time is held at zero, so the environment never changes and every block
				// comes from the weighted table.
				run.m_played = 0;
				seen.UnionWith(path.m_blockInstanceList);
			}

			Dictionary<BlockInfo.EBlockCategory, int> counts = new Dictionary<BlockInfo.EBlockCategory, int>();
			foreach (InstanceBlockInfo block in seen)
			{
				counts[block.m_blockCategory] = (counts.ContainsKey(block.m_blockCategory) ? counts[block.m_blockCategory] : 0) + 1;
			}
			// Startup blocks are not drawn by weight, so they are left out of the shares.
			counts.Remove(BlockInfo.EBlockCategory.STARTUP);
			Assert.Equal(3, counts.Count);
			int total = counts[BlockInfo.EBlockCategory.FOREST_FLAT] + counts[BlockInfo.EBlockCategory.FOREST_UPHILL] + counts[BlockInfo.EBlockCategory.FOREST_DOWNHILL];
			Assert.InRange(counts[BlockInfo.EBlockCategory.FOREST_FLAT] / (float)total, 0.6f, 0.95f);
		}

		[Fact]
		public void DifficultyFollowsThePatternEntryWhenItsTimeRunsOut()
		{
			RunDriver run = StartRun();
			run.m_levelConstructor.Initialize();
			EnvironmentManager environment = run.m_environment;

			// At 30 s the first entry, which lasts 30 s, is still current, so the level is 0 and
			// the speed 12.
			run.m_played = 30;
			environment.Update();
			Assert.Equal(0, run.m_difficulty.m_currentDifficultyLevel);
			Assert.Equal(12, run.m_difficulty.m_currentBikeSpeed);

			// Half a second later the pattern moves to FOREST_UPHILL at level 1, and the new
			// timers start fresh: 30 s to the next level and 15 s to the next environment.
			run.m_played = 30.5f;
			environment.Update();
			Assert.Equal(BlockInfo.EBlockCategory.FOREST_UPHILL, environment.GetCurrentEnvironmentInfo().m_environmentCategory);
			Assert.Equal(1, run.m_difficulty.m_currentDifficultyLevel);
			Assert.Equal(14, run.m_difficulty.m_currentBikeSpeed);
			Assert.Equal(2.6f, run.m_difficulty.m_currentTimeDurationForNextObstacle, 3);
			Assert.Equal(30, run.m_difficulty.m_timeLeftBeforeNextLevel, 3);
			Assert.Equal(15, environment.m_timeLeftBeforeNextEnvironment, 3);

			// The tutorial holds the level in play.
			run.m_difficulty.m_enableUpdateDifficultyInfo = false;
			// The environment moves on twice more, at 46 and 61.5 s, so the log reaches four
			// entries while the level stays at 1.
			run.m_played = 46;
			environment.Update();
			run.m_played = 61.5f;
			environment.Update();
			Assert.Equal(1, run.m_difficulty.m_currentDifficultyLevel);
			Assert.Equal(4, run.m_environmentLog.Count);
		}

		[Fact]
		public void DataFilesAreReadAndMalformedRowsThrow()
		{
			// The manager is built with null information sources; loading and lookup alone need
			// none.
			GameDifficultyManager difficulty = new GameDifficultyManager(null, null);
			difficulty.LoadXML("test_difficulty_data");
			DifficultyInfo level3 = difficulty.GetDifficultyInfo(3);
			Assert.Equal(18, level3.m_speed);
			Assert.Equal(1.9f, level3.m_obstacleInterval, 3);
			Assert.Equal(0.7f, level3.m_elephantInterval, 3);
			Assert.Equal(30, level3.m_difficultyMap[EDifficultyScore.SCORE_3]);
			// Levels hold no entry for SCORE_0.
			Assert.False(level3.m_difficultyMap.ContainsKey(EDifficultyScore.SCORE_0));
			// Level 5 is not in the data, so the lookup throws rather than returning a default.
			Assert.Throws<KeyNotFoundException>(() => difficulty.GetDifficultyInfo(5));

			// Three malformed tables follow. A non-numeric speed and an unknown column throw
			// FormatException, and a repeated level 0 throws ArgumentException, as a duplicate
			// dictionary key does.
			string head = "<Table><Row><Data>Level</Data><Data>Speed</Data></Row>";
			Engine.RegisterResource("XML/bad_number", new TextAsset(head + "<Row><Data>0</Data><Data>fast</Data></Row></Table>"));
			Engine.RegisterResource("XML/bad_column", new TextAsset("<Table><Row><Data>Level</Data><Data>Colour</Data></Row><Row><Data>0</Data><Data>1</Data></Row></Table>"));
			Engine.RegisterResource("XML/twice", new TextAsset(head + "<Row><Data>0</Data><Data>1</Data></Row><Row><Data>0</Data><Data>2</Data></Row></Table>"));
			Assert.Throws<FormatException>(() => difficulty.LoadXML("bad_number"));
			Assert.Throws<FormatException>(() => difficulty.LoadXML("bad_column"));
			Assert.Throws<ArgumentException>(() => difficulty.LoadXML("twice"));

			RunDriver run = StartRun();
			EnvironmentPatternInfo.PatternInfoEntry entry;
			run.m_environment.GetCurrentEnvironmentPatternInfoEntry(out entry);
			Assert.Equal(BlockInfo.EBlockCategory.FOREST_FLAT, entry.m_categoryType);
			Assert.Equal(30, entry.m_duration);
			Assert.Equal(3, entry.m_trickPerformMax);
			Assert.Equal(10, entry.m_turning);
			Dictionary<BlockInfo.EBlockCategory, int> weights = run.m_environment.GetCurrentEnvironmentInfo().m_environmentRandomMap;
			Assert.Equal(100, weights[BlockInfo.EBlockCategory.FOREST_FLAT]);
			Assert.Single(weights);

			// A pack table made of a header, a difficulty row and a pattern row. Each resource
			// below adds one faulty entry row: a non-numeric time, or one cell more than the
			// header.
			string pack = "<Table><Row><Data>Pack_Difficulty</Data><Data>Pattern_No</Data><Data>Environment_Type</Data><Data>Time</Data></Row><Row><Data>0</Data></Row><Row><Data>NONE</Data><Data>Next</Data></Row>";
			Engine.RegisterResource("XML/bad_time", new TextAsset(pack + "<Row><Data>NONE</Data><Data>NONE</Data><Data>Cave</Data><Data>soon</Data></Row></Table>"));
			Engine.RegisterResource("XML/extra_cell", new TextAsset(pack + "<Row><Data>NONE</Data><Data>NONE</Data><Data>Cave</Data><Data>5</Data><Data>5</Data></Row></Table>"));
			Engine.RegisterResource("XML/bad_weight", new TextAsset("<Table><Row><Data>StartEnvironmentData</Data></Row><Row><Data>Name</Data><Data>Cave</Data></Row><Row><Data>Cave</Data><Data>lots</Data></Row></Table>"));
			Assert.Throws<FormatException>(() => run.m_environment.LoadPackXML("bad_time"));
			// A row longer than the header throws KeyNotFoundException, not FormatException.
			Assert.Throws<KeyNotFoundException>(() => run.m_environment.LoadPackXML("extra_cell"));
			// A fresh EnvironmentManager reads the table with a non-numeric weight by itself, away
			// from the running one.
			Assert.Throws<FormatException>(() => new EnvironmentManager(run, run.m_levelConstructor, run.transform, run).LoadXML("bad_weight"));
		}
	}
}
