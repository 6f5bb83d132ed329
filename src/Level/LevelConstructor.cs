/*
 * Builds and maintains an endless track of blocks. The track is a main BlockPath, plus a set of
 * alternative paths that appear after a junction block until one of them is merged back into the
 * main path. Awake resolves layers and masks, registers block prefabs and warms the pool, and
 * Start subscribes to game events. Initialize seeds the main path, and
 * AddNewBlockThenRemoveLastBlock advances it by dropping the first block and refilling. While in
 * the RUN state, each Update updates the active paths and fills newly spawned blocks with
 * obstacles and boards. Weighted random picks rely on totals cached by SetNewEnvironment and
 * SetNewDifficultyLevel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fenrivel;
using Fenrivel.Events;
using Fenrivel.Enviroment;
using Fenrivel.Factory;
using Fenrivel.Setting;
using Fenrivel.Items;

namespace Fenrivel.Level
{
	/// <summary>
	/// Exposes layer indices, masks and the current spline points through ILevelInfo. The game
	/// information, difficulty, environment and auto-player collaborators are injected through
	/// setters. SetGameInformation must run before Start, because Start passes that object on to
	/// the item placement manager.
	/// </summary>
	public class LevelConstructor : 
		EventMonoBehavior, 
		ILevelInfo
	{
		public GameObject m_airBoardPrefab;
		public GameObject m_billBoardPrefab;
		public GameObject[] m_debugBlockList;
		public GameObject[] m_debugBlockGroupList;
		public GameObject[] m_tutorialBlockGroupList;
		public GameObject m_backupBlock;
		public GameObject[] m_startupBlockList;
		public BlockGroup[] m_startupBlockGroupList;
		/// <summary>
		/// Lower bound in seconds of played time for the random gap before the next trick block.
		/// </summary>
		public float m_minPlayedTimeBeforeNextTrickBlock;
		/// <summary>
		/// Upper bound of that gap. The unused part of each gap (max minus the rolled gap) is
		/// carried into the following schedule.
		/// </summary>
		public float m_maxPlayedTimeBeforeNextTrickBlock;
		/// <summary>
		/// When true, only the groups in m_debugBlockGroupList are registered. Otherwise every
		/// prefab with a BlockGroup under Resources/BlockPrefabs is registered.
		/// </summary>
		public bool m_debugMode = true;
		/// <summary>
		/// Passed to the ObstaclePlacementManager that Awake creates.
		/// </summary>
		public ObstacleMapping[] m_obstacleTable;
		/// <summary>
		/// Enables the N, R and L keyboard shortcuts handled at the end of Update.
		/// </summary>
		public bool m_alllowDebugInput = false;

		/// <summary>
		/// Size of the window of activated block instances in RefreshActiveBlockList, and the block
		/// cap given to each alternative path.
		/// </summary>
		public const uint NUM_ACTIVE_BLOCKS = 3;
		/// <summary>
		/// Played-time seconds that must pass after one block receives boards before another block
		/// can receive them.
		/// </summary>
		public const float BOARD_INTERVAL_TIME = 10;
		public const string OBSTACLE_TAG = "Obstacle";
		public const string TRIGGER_EVENT_TAG = "TriggerEvent";
		public const string ITEM_TAG = "Item";

		public const string PLAYER_GROUND_LAYER_STR = "PlayerGround";
		public const string PLAYER_UNPASSABLE_OBSTACLE_LAYER_STR = "NoPassObstacle";
		public const string PLAYER_OBSTACLE_LAYER_STR = "PlayerObstacle";
		public const string TRIGGER_EVENT_LAYER_STR = "TriggerEvent";
		public const string INVINCIBLE_HELPER_LAYER_STR = "InvincibleHelper";
		public const string DUMMY_PLAYER_COLLISION_LAYER_STR = "DummyPlayerCollsion";
		public const string INACTIVE_INVINCIBLE_HELPER_LAYER_STR = "InactiveInvincibleHelper";
		public const string ITEM_LAYER_STR = "Item";

		const int AIRBOARD_POOL_SIZE = 12;
		const int BILLBOARD_POOL_SIZE = 3;
		
		/// <summary>
		/// Count that RefillPathWithNewBlocks tops a path up to. It is keyed on the main path's
		/// last block even when an alternative path is being refilled. For example, a high-graphics
		/// setting with a last block outside GRASS_FIELD_ELEPHANT gives 12, and a low setting with
		/// an elephant last block gives 4.
		/// </summary>
		int MININUM_TOTAL_BLOCKS_COUNT
		{
			get
			{
				int highGraphicsCount;
				int lowerGraphicsCount;
				InstanceBlockInfo last_block = _mainBlockPath.m_lastInstanceBlock;
				if(last_block != null && 
				   last_block.m_blockCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
				{
					lowerGraphicsCount = 4;
					highGraphicsCount = 9;
				}
				else
				{
					lowerGraphicsCount = 9;
					highGraphicsCount = 12;
				}
				return (_graphicsSetting.m_currentGraphicLevel == EGraphicLevel.HIGH)?highGraphicsCount:lowerGraphicsCount;
			}
		}
		
		/// <summary>
		/// Size of the starting path built by Initialize, keyed on the current environment's
		/// category rather than on a block. An elephant field environment gives 6 on HIGH graphics
		/// and 3 otherwise; other environments give 10 and 6.
		/// </summary>
		int INITIAL_NUM_OF_BLOCKS
		{
			get
			{
				int highGraphicsCount;
				int lowerGraphicsCount;

				if(_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT)
				{
					lowerGraphicsCount = 3;
					highGraphicsCount = 6;
				}
				else
				{
					lowerGraphicsCount = 6;
					highGraphicsCount = 10;
				}
				return (_graphicsSetting.m_currentGraphicLevel == EGraphicLevel.HIGH)?highGraphicsCount:lowerGraphicsCount;
			}
		}

		/// <summary>
		/// Safe block groups used by OnRevived, chosen by the current environment category.
		/// </summary>
		[SerializeField]
		private GameObject _revivingForestBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingCaveBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingCastleBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingIndoorCastleBlockGroupPrefab;
		[SerializeField]
		private GameObject _revivingOpenFieldBlockGroupPrefab;

		/// <summary>
		/// Index of the main-path block that holds the current point, updated in
		/// RefreshActiveSplinePoints.
		/// </summary>
		private int _currentBlockIndex = 0;
		/// <summary>
		/// Block instances currently activated, at most NUM_ACTIVE_BLOCKS. RefreshActiveBlockList
		/// diffs against this list, so clearing it without deactivating makes the next refresh call
		/// Activate on every block in the window.
		/// </summary>
		private List<InstanceBlockInfo> _activeInstanceBlockList;
		private int _currentPointIndex = 0;
		/// <summary>
		/// Category of the main path's first block when it was last checked. A change triggers
		/// OnEnterNewEnvironment.
		/// </summary>
		private BlockInfo.EBlockCategory _currentBlockCategoryPlayerIn;
		
		private SplinePoint _endCurrentSplinePoint;
		private SplinePoint _beginCurrentSplinePoint;
		
		private PrefabBlockManager _prefabBlockManager;
		private BlockPath _mainBlockPath;

		private GraphicsSetting _graphicsSetting;
		
		/// <summary>
		/// Empty except between a junction spawning its branches and every branch running out of
		/// blocks. HasAlternativePaths reads it to choose how AddNewBlock and OnRevived behave.
		/// </summary>
		List<BlockPath> _alternativePathList;
		
		/// <summary>
		/// The first Update only switches INITIAILIZE to RUN, so path updates and filling start on
		/// the following frame.
		/// </summary>
		protected enum EState
		{
			INITIAILIZE,
			RUN,
		}
		
		public int GetCurrentBlockIndex()
		{
			return _currentBlockIndex;
		}
		
		/// <summary>
		/// Setting a new value re-windows the activated blocks and then re-marks the begin and end
		/// spline points. Assigning the same value does nothing.
		/// </summary>
		public int m_currentPointIndex
		{
			get
			{
				return _currentPointIndex;
			}
			set
			{
				if (_currentPointIndex != value)
				{
					_currentPointIndex = value;
					RefreshActiveBlockList();
					RefreshActiveSplinePoints();
				}
			}
		}

		public SplinePoint m_endCurrentSplinePoint
		{
			get
			{
				return _endCurrentSplinePoint;
			}
		}
		
		public SplinePoint m_beginCurrentSplinePoint
		{
			get
			{
				return _beginCurrentSplinePoint;
			}
		}		
		
		LevelConstructor.EState _state = LevelConstructor.EState.INITIAILIZE;
		
		ObstaclePlacementManager _obstaclePlacementManager;
		
		LayerMask _groundMask;
		LayerMask _obstacleMask;
		
		int _groundLayerIndex = 0;
		int _obstacleLayerIndex = 0;
		int _unpassableObstacleLayerIndex = 0;
		int _triggerEventLayerIndex = 0;
		int _itemLayerIndex = 0;

		int _invincibleHelperLayerIndex = 0;
		int _inactiveInvincibleHelperLayer = 0;

		IGameInformation _gameInformation;
		IGameDifficultyInfo _gameDifficultyInfo;
		IAutoPlayerController _autoPlayerController;
		Fenrivel.Enviroment.IEnvironmentManager _environmentManager;

		BlockPathPoolDecorator _pool;

		ItemPlacementManager _itemPlacementManager;

		bool _initializeWithTutorial = false;
		float _playedTimeForNextTrickBlock = 0;
		float _additionalTimeForNextTrickBlock = 0;

		float _timeForNextAirBoard = 0;
		int _maxRandomNonZeroBlockNumber = 0;
		int _maxRandomBlockCategoryNumber = 0;
		int _currentUsedAirBoardIdx = 0;
		int _currentUsedBillBoardIdx = 0;

		public LayerMask m_groundMask
		{
			get { return _groundMask; }
		}
		
		public LayerMask m_obstacleMask
		{
			get { return _obstacleMask; }
		}
		
		public int m_groundLayerIndex
		{
			get { return _groundLayerIndex; }
		}
		
		public int m_obstacleLayerIndex
		{
			get { return _obstacleLayerIndex; }
		}
		
		public int m_unpassableObstacleLayerIndex
		{
			get { return _unpassableObstacleLayerIndex; }
		}
		
		public int m_triggerEventLayerIndex
		{
			get { return _triggerEventLayerIndex; }
		}

		public int m_invincibleHelperLayerIndex
		{
			get { return _invincibleHelperLayerIndex; }
		}

		public int m_inactiveInvincibleHelperLayer
		{
			get { return _inactiveInvincibleHelperLayer; }
		}

		/// <summary>
		/// Returns INVALID when there is no main path or it has no last block yet.
		/// </summary>
		public BlockInfo.EBlockCategory m_lastInstanceBlockCategory
		{
			get
			{
				if(_mainBlockPath != null && _mainBlockPath.m_lastInstanceBlock != null)
				{
					return _mainBlockPath.m_lastInstanceBlock.m_blockCategory;
				}
				return BlockInfo.EBlockCategory.INVALID;
			}
		}

		public int m_itemLayerIndex
		{
			get { return _itemLayerIndex; }
		}
		
		/// <summary>
		/// Resolves the main-path block that contains the current point index.
		/// </summary>
		public InstanceBlockInfo m_currentInstantBlockInfo
		{
			get
			{
				return _mainBlockPath.GetBlockFromPointIndex(m_currentPointIndex);
			}
		}
		
		public ItemPlacementManager m_itemPlacementManager
		{
			get
			{
				return _itemPlacementManager;
			}
		}

		List<GameObject> _airboardPoolList;
		List<GameObject> _billboardPoolList;

		/// <summary>
		/// Seconds between obstacle blocks for the current difficulty. Multiplying by bike speed
		/// turns it into a distance.
		/// </summary>
		float _timeForNextObstacle
		{
			get { return _gameDifficultyInfo.m_currentTimeDurationForNextObstacle; }
		}

		public bool IsCheckPointModeEnabled()
		{
			return _mainBlockPath.m_checkPointModeEnabled;
		}

		SplinePoint _firstPoint;
		SplinePoint _secondPoint;
		
		/// <summary>
		/// Recomputes the total weight of the environment map used by GetRandomBlockCategory; for
		/// example, {FOREST_FLAT: 3, CAVE: 1} gives 4. It then calls ClearAllUnspawnedBlocks on the
		/// main path and on every alternative path, so later refills draw from the newly selected
		/// blocks.
		/// </summary>
		public void SetNewEnvironment(EnvironmentInfo environmentInfo)
		{
			_prefabBlockManager.SelectEnvironmentBlocks(environmentInfo.m_environmentRandomMap);
			_maxRandomBlockCategoryNumber = 0;
			foreach(KeyValuePair<BlockInfo.EBlockCategory, int> pair in environmentInfo.m_environmentRandomMap)
			{
				_maxRandomBlockCategoryNumber += pair.Value;
			}
			_mainBlockPath.ClearAllUnspawnedBlocks();
			foreach(BlockPath blockPath in _alternativePathList)
			{
				blockPath.ClearAllUnspawnedBlocks();
			}
		}
		
		/// <summary>
		/// Sums only the non-SCORE_0 weights, which become the roll range in
		/// GetRandomDifficultyScore. For example, {SCORE_0: 5, SCORE_1: 3, SCORE_2: 2} gives 5.
		/// </summary>
		public void SetNewDifficultyLevel(DifficultyInfo difficultyInfo)
		{
			_maxRandomNonZeroBlockNumber = 0;
			foreach(KeyValuePair<EDifficultyScore, int> pair in difficultyInfo.m_difficultyMap)
			{
				if(pair.Key != EDifficultyScore.SCORE_0)
				{
					_maxRandomNonZeroBlockNumber += pair.Value;
				}
			}
		}

		public BlockPath GetMainBlockPath()
		{
			return _mainBlockPath;
		}
		
		/// <summary>
		/// Must be called before Initialize for the tutorial groups and tutorial notifications to
		/// be used.
		/// </summary>
		public void SetStartWithTutorial()
		{
			_initializeWithTutorial = true;
		}

		/// <summary>
		/// Reschedules the next trick block relative to the current played time. For example, with
		/// max 60 and a rolled gap of 35, the next trick comes at played + 35 and 25 is carried as
		/// additional time.
		/// </summary>
		public void UnsetStartWithTutorial()
		{
			float next_playtime = GetNextPlayTimeTillNextTrickBlock();
			_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - next_playtime;
			_playedTimeForNextTrickBlock = _gameInformation.m_playedTime + next_playtime;
			_initializeWithTutorial = false;
		}

		/// <summary>
		/// Builds the starting main path in order: single startup blocks, then tutorial or startup
		/// groups, then random groups until INITIAL_NUM_OF_BLOCKS is reached. Junction blocks are
		/// excluded for the whole build, so no alternative paths can start inside the initial
		/// stretch. Items and obstacles are filled only after OnFinishInitialized.
		/// </summary>
		public void Initialize()
		{
			_mainBlockPath.m_active = true;
			_mainBlockPath.Reset();

			// The first trick time is a raw rolled duration, not offset by the current played time
			// as it is in UnsetStartWithTutorial.
			_playedTimeForNextTrickBlock = GetNextPlayTimeTillNextTrickBlock();
			_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - _playedTimeForNextTrickBlock;

			// 0. Initialize with some starting blocks
			foreach(GameObject gameObject in m_startupBlockList)
			{
				PrefabBlockInfo prefabBlockInfo = _prefabBlockManager.GetPrefabBlockInfo(gameObject);
				if(prefabBlockInfo != null)
				{
					_mainBlockPath.AddNewBlock(prefabBlockInfo, false);
				}
			}

			// Both branches select the environment's blocks. The tutorial branch notifies the
			// environment and item managers first, so the selection reads the environment as it
			// stands after tutorial start.
			if(_initializeWithTutorial)
			{
				_environmentManager.OnTutorialStart();
				_itemPlacementManager.OnTutorialStart();
				_prefabBlockManager.SelectEnvironmentBlocks(_environmentManager.GetCurrentEnvironmentInfo().m_environmentRandomMap);
			}
			else
			{
				_prefabBlockManager.SelectEnvironmentBlocks(_environmentManager.GetCurrentEnvironmentInfo().m_environmentRandomMap);
			}

			// The junction exclusion is added after Reset and lifted at the end of this method.
			_prefabBlockManager.Reset();
			_prefabBlockManager.AddExcludedBlockType(BlockInfo.EBlockType.JUNCTION);

			// 1. Initialize with tutorial block group
			if(_initializeWithTutorial)
			{
				foreach(GameObject gameObject in m_tutorialBlockGroupList)
				{
					PrefabBlockGroupInfo prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(gameObject);
					if(prefabBlockGroupInfo != null)
					{
						// Groups are duplicated before being added, which leaves the registered
						// prefab group info unchanged.
						_mainBlockPath.AddNewGroupBlock(prefabBlockGroupInfo.CreateDuplicate());
					}
				}
			}
			else
			{
				// 2. Initialize with start up block group
				foreach(BlockGroup blockGroup in m_startupBlockGroupList)
				{
					PrefabBlockGroupInfo prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(blockGroup.gameObject);
					if(prefabBlockGroupInfo != null)
					{
						_mainBlockPath.AddNewGroupBlock(prefabBlockGroupInfo.CreateDuplicate());
					}
				}
			}


			// 3. Initialize with random block group
			while(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() < INITIAL_NUM_OF_BLOCKS)
			{
				PrefabBlockGroupInfo prefabBlockInfo = _prefabBlockManager.RandomPickPrefabBlockGroupInfo(_mainBlockPath.GetLastPrefabBlockInfo(),
				                                                                                          GetRandomDifficultyScore(_mainBlockPath),
				                                                                                          GetRandomBlockCategory());
				if(prefabBlockInfo != null)
				{
					_mainBlockPath.AddNewGroupBlock(prefabBlockInfo);
					
					// Only obstacle-bearing groups report a spawn, using the distance the bike
					// covers in one obstacle interval.
					if(prefabBlockInfo.m_difficultyScore > EDifficultyScore.SCORE_0)
					{
						_mainBlockPath.OnSpawnObstacleBlock(_gameDifficultyInfo.m_currentBikeSpeed * _timeForNextObstacle);
					}
				}
				else
				{
					break;
				}
			}

			// Must precede item generation and filling, which run on the finished path.
			_mainBlockPath.OnFinishInitialized();

			GenerateItemsOnPath(_mainBlockPath);
			FillInGameObjectsToPath(_mainBlockPath);

			_prefabBlockManager.RemoveExcludedBlockType(BlockInfo.EBlockType.JUNCTION);
		} 

		/// <summary>
		/// Handler for TURTORIAL_SUCCESSFUL. It sends an analytics design event, switches block
		/// selection to the post-tutorial environment, and ends checkpoint mode.
		/// </summary>
		void OnTutorialEnd()
		{
			GameAnalyticsSDK.Events.GA_Design.NewEvent("Tutorial:ECPN_SUCCESS");

			_environmentManager.OnTutorialEnd();
			_prefabBlockManager.SelectEnvironmentBlocks(_environmentManager.GetCurrentEnvironmentInfo().m_environmentRandomMap);
			_itemPlacementManager.OnTutorailEnd();
			_mainBlockPath.EndCheckPointMode();
		}

		public void SetGameDifficultyInfo(IGameDifficultyInfo difficultyInformation)
		{
			_gameDifficultyInfo = difficultyInformation;
		}

		public void SetEnvironmentManager(IEnvironmentManager environmentManager)
		{
			_environmentManager = environmentManager;
		}
		
		public void SetGameInformation(IGameInformation gameInformation)
		{
			_gameInformation = gameInformation;
		}

		public void SetAutoPlayerController(IAutoPlayerController autoPlayerController)
		{
			_autoPlayerController = autoPlayerController;
		}
		
		public int GetBlockIndexFromPointIndex(int index)
		{
			return _mainBlockPath.GetBlockIndexFromPointIndex(index);
		}

		/// <summary>
		/// Clears the activated list without deactivating its blocks, so the next window refresh
		/// re-activates whatever blocks the rebuilt path holds.
		/// </summary>
		public void ReconstructPathWithCheckPoint()
		{
			_activeInstanceBlockList.Clear();
			_mainBlockPath.ReconstructPathWithCheckPointBlocks();
		}

		/// <summary>
		/// Calls AddNewBlock until the main path reaches its maximum, but at most that maximum
		/// number of times, so the loop ends even when nothing gets added. A maximum of 3 allows at
		/// most 3 calls.
		/// </summary>
		public void CreateNewBlocksTillFull()
		{
			int repeat = 0;
			while(_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() < _mainBlockPath.m_maximumNumOfInstanceBlocks &&
			      repeat < _mainBlockPath.m_maximumNumOfInstanceBlocks)
			{
				repeat++;
				AddNewBlock();
			}
		}

		/// <summary>
		/// Rebuilds the track ahead with a safe group for the current environment. Categories
		/// without a case leave the group null, and then only the activated list is cleared. With
		/// no branches, the main path is rebuilt from the current point. With branches and an
		/// active main path, the branches are discarded and the main path is trimmed and refilled.
		/// With branches and a junction as the last main block, the branches are discarded and the
		/// alternative start is rebuilt.
		/// </summary>
		public void OnRevived()
		{
			_activeInstanceBlockList.Clear();
			PrefabBlockGroupInfo prefabBlockGroupInfo = null;
			switch(_environmentManager.GetCurrentEnvironmentInfo().m_environmentCategory)
			{
			case BlockInfo.EBlockCategory.CASTLE:
				prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingCastleBlockGroupPrefab.gameObject);
				break;
			case BlockInfo.EBlockCategory.CASTLE_INDOOR:
				prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingIndoorCastleBlockGroupPrefab.gameObject);				
				break;
			case BlockInfo.EBlockCategory.CAVE:
				prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingCaveBlockGroupPrefab.gameObject);				
				break;
			case BlockInfo.EBlockCategory.FOREST_FLAT:
			case BlockInfo.EBlockCategory.FOREST_UPHILL:
			case BlockInfo.EBlockCategory.FOREST_DOWNHILL:
				prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingForestBlockGroupPrefab.gameObject);				
				break;
			case BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT:
				prefabBlockGroupInfo = _prefabBlockManager.GetPrefabBlockGroupInfo(_revivingOpenFieldBlockGroupPrefab.gameObject);				
				break;
			}
			if(prefabBlockGroupInfo != null)
			{
				PrefabBlockGroupInfo preferInfo = prefabBlockGroupInfo.CreateDuplicate();
				if(!HasAlternativePaths())
				{
					_mainBlockPath.ReconstructPathStartWithSafeBlocks(preferInfo, m_currentPointIndex);
				}
				else if(HasAlternativePaths() && _mainBlockPath.m_active)
				{
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();
					foreach(BlockPath blockPath in _alternativePathList)
					{
						blockPath.ClearBlockList(true);
					}
					_alternativePathList.Clear();
					_mainBlockPath.RemoveBlocksTillAlternativePath();
					_mainBlockPath.ReconstructPathStartWithSafeBlocks(preferInfo, m_currentPointIndex);
					CreateNewBlocksTillFull();
				}
				else if(HasAlternativePaths() && _mainBlockPath.IsLastBlockAlternativePath())
				{					
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();	
					foreach(BlockPath blockPath in _alternativePathList)
					{
						blockPath.ClearBlockList(true);
					}
					_alternativePathList.Clear();					
					_mainBlockPath.m_active = false;
					_mainBlockPath.ReconstructAlternativePathStartWithSafeBlocks(preferInfo);
					CreateNewBlocksTillFull();
				}
				// Runs after whichever rebuild branch was taken, including when none matched.
				GenerateItemsOnPath(_mainBlockPath);
			}
		}

		/// <summary>
		/// Destroys the scene objects of the activated blocks and drops the references to them.
		/// Alternative paths are cleared with ClearBlockList(true) and then forgotten.
		/// </summary>
		public void Reset()
		{
			if(_itemPlacementManager != null)
			{
				_itemPlacementManager.Reset();
			}

			_mainBlockPath.Reset();
			foreach(InstanceBlockInfo i in _activeInstanceBlockList)
			{
				GameObject.Destroy(i.m_instance);
				i.m_instance = null;
			}

			_activeInstanceBlockList.Clear();

			if(HasAlternativePaths())
			{
				foreach(BlockPath blockPath in _alternativePathList)
				{
					blockPath.ClearBlockList(true);
				}
				_alternativePathList.Clear();
			}
		}

		/// <summary>
		/// Float Random.Range includes both bounds.
		/// </summary>
		float GetNextPlayTimeTillNextTrickBlock()
		{
			return UnityEngine.Random.Range(m_minPlayedTimeBeforeNextTrickBlock, m_maxPlayedTimeBeforeNextTrickBlock);
		}

		bool HasAlternativePaths()
		{
			return _alternativePathList.Count > 0;
		}

		/// <summary>
		/// Returns SCORE_0 unless enough distance has passed since the last obstacle. Otherwise it
		/// does a weighted pick by subtracting each weight from a roll in 0 to total-1. For
		/// example, with {SCORE_1: 3, SCORE_2: 2} and a total of 5, rolls 0–2 give SCORE_1 and
		/// rolls 3–4 give SCORE_2. A roll that no weight covers falls back to SCORE_0.
		/// </summary>
		EDifficultyScore GetRandomDifficultyScore(BlockPath blockPath)
		{
			if(HaveToPickObstacleBlock(blockPath))
			{
				int randomScore = UnityEngine.Random.Range(0, _maxRandomNonZeroBlockNumber);
				foreach(KeyValuePair<EDifficultyScore, int> pair in _gameDifficultyInfo.m_currentDifficultyScoreChanceMap)
				{
					randomScore -= pair.Value;
					if(randomScore < 0)
					{
						return pair.Key;
					}
				}
			}

			return EDifficultyScore.SCORE_0;
		}

		/// <summary>
		/// Weighted pick over the current environment's map, using the total cached by
		/// SetNewEnvironment. With {FOREST_FLAT: 3, CAVE: 1}, a roll of 3 leaves 0 after
		/// FOREST_FLAT and goes below 0 after CAVE, so CAVE is returned.
		/// </summary>
		BlockInfo.EBlockCategory GetRandomBlockCategory()
		{
			EnvironmentInfo environmentInfo = _environmentManager.GetCurrentEnvironmentInfo();
			int randomScore = UnityEngine.Random.Range(0, _maxRandomBlockCategoryNumber);
			foreach(KeyValuePair<BlockInfo.EBlockCategory, int> pair in environmentInfo.m_environmentRandomMap)
			{
				randomScore -= pair.Value;
				if(randomScore < 0)
				{
					return pair.Key;
				}
			}

			return BlockInfo.EBlockCategory.FOREST_FLAT;
		}

		/// <summary>
		/// Never true during the tutorial or while the fast-start effect is on. Otherwise it is
		/// true once the scheduled played time has passed or the path itself asks for a trick
		/// block.
		/// </summary>
		bool NeedToSpawnTrickBlock()
		{
			if(!_initializeWithTutorial && 
			   !_gameInformation.m_haveFastStartEffect)
			{
				if(_playedTimeForNextTrickBlock < _gameInformation.m_playedTime ||
				   _mainBlockPath.m_needToSpawnTrickBlock)
				{
					return true;
				}
			}
			return false;
		}

		bool NeedALineOfSightToBeBlocked(BlockPath blockPath)
		{
			bool needToBlock = false;
			int emptyCount = 0;
			for(int i = blockPath.m_activatedBlockCount - 1; i >= 0; --i)
			{
				if(blockPath.m_blockInstanceList[i].IsBlockedLineOfSight())
				{
					break;
				}
				emptyCount++;
				if(emptyCount >= 3)
				{
					needToBlock = true;
					break;
				}
			}

			return needToBlock;
		}

		/// <summary>
		/// Makes up to 10 attempts to top the path up to MININUM_TOTAL_BLOCKS_COUNT. Each attempt
		/// tries, in order, a trick group, then a turning group by chance, then an ordinary group
		/// with turning blocks excluded.
		/// </summary>
		void RefillPathWithNewBlocks(BlockPath blockPath)
		{
			if(blockPath.GetTotalBlockCountBothActiveAndInactive() < MININUM_TOTAL_BLOCKS_COUNT)
			{
				int repeat = 0;
				while(blockPath.GetTotalBlockCountBothActiveAndInactive() < MININUM_TOTAL_BLOCKS_COUNT && repeat < 10)
				{
					repeat++;
					PrefabBlockInfo lastPrefabBlockInfo = blockPath.GetLastPrefabBlockInfo();
					int lastBlockCount = blockPath.GetTotalBlockCountBothActiveAndInactive();
					EDifficultyScore blockDiffifultyScore = GetRandomDifficultyScore(blockPath);
					BlockInfo.EBlockCategory blockCategory = GetRandomBlockCategory();
					PrefabBlockGroupInfo prefabBlockGroupInfo = null;
					if(NeedToSpawnTrickBlock())
					{
						prefabBlockGroupInfo = _prefabBlockManager.PickOnlyTrickBlockGroup(blockPath.GetLastPrefabBlockInfo(),
						                                                                   blockDiffifultyScore, 
						                                                                   blockCategory);

						if(prefabBlockGroupInfo != null)
						{
							// Schedules the next trick block at played + new gap + carried time,
							// then carries max minus the new gap. For example, with max 60, a
							// carried 25 and a new gap of 35, the next trick comes 60 seconds from
							// now and 25 is carried again.
							float next_playtime = GetNextPlayTimeTillNextTrickBlock();
							_playedTimeForNextTrickBlock = _gameInformation.m_playedTime + next_playtime + _additionalTimeForNextTrickBlock;
							_additionalTimeForNextTrickBlock = m_maxPlayedTimeBeforeNextTrickBlock - next_playtime;
						}
					}

					// The roll is 0 to 100 inclusive, so a percentage of 30 passes on 30 of 101
					// rolls.
					if(prefabBlockGroupInfo == null &&
					   UnityEngine.Random.Range(0,101) < _environmentManager.m_percentOfTurningBlock)
					{
						prefabBlockGroupInfo = _prefabBlockManager.PickOnlyTurningGroupBlock(lastPrefabBlockInfo, 
						                                                                     blockDiffifultyScore,
						                                                                     blockCategory);
						
					}

					if(prefabBlockGroupInfo == null)
					{
						// The exclusion wraps only this pick, so the turning-block filter is
						// lifted again right afterwards.
						_prefabBlockManager.AddExcludeAllTurningBlocks();
						prefabBlockGroupInfo = _prefabBlockManager.RandomPickPrefabBlockGroupInfo(lastPrefabBlockInfo, 
						                                                                          blockDiffifultyScore,
						                                                                          blockCategory);
						_prefabBlockManager.RemoveExcludeAllTurningBlocks();
					}
					if(prefabBlockGroupInfo != null)
					{
						blockPath.AddNewGroupBlock(prefabBlockGroupInfo);
					}
					if(prefabBlockGroupInfo != null)
					{
						// Trick groups report with a one-second offset at the current speed; other
						// obstacle groups report a zero distance.
						if(prefabBlockGroupInfo.m_difficultyScore > EDifficultyScore.SCORE_0 ||
						   prefabBlockGroupInfo.m_blockType == BlockInfo.EBlockType.TRICK)
						{	
							float timeOffset = 0;
							if(prefabBlockGroupInfo.m_blockType == BlockInfo.EBlockType.TRICK )
							{
								timeOffset = 1;
							}
							blockPath.OnSpawnObstacleBlock(_gameDifficultyInfo.m_currentBikeSpeed * timeOffset);				      
						}
					}
					
					// Stops at a junction so that AddNewBlock can branch there, and also stops
					// when the attempt added nothing, rather than repeating a failing pick.
					if(blockPath.IsLastBlockAlternativePath() ||
					   lastBlockCount == blockPath.GetTotalBlockCountBothActiveAndInactive())
					{
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Lane offsets handed to obstacle placement. A fresh list is built for each block and for
		/// the invincible pass.
		/// </summary>
		List<int> CreateObstacleRandomIndexList()
		{
			return new List<int> { -1, 0, 1};
		}

		void GenerateItemsOnPath(BlockPath blockPath)
		{
			_itemPlacementManager.GenerateItemsOnBlock(blockPath);
		}

		/// <summary>
		/// Skips blocks already flagged, so each block is filled at most once however often Update
		/// calls this.
		/// </summary>
		void FillInGameObjectsToPath(BlockPath path)
		{
			foreach(InstanceBlockInfo instanceBlockInfo in path.m_blockInstanceList)
			{
				if(instanceBlockInfo.m_hasSpawnedObstacles == false)
				{
					FillInGameObjectsToBlock(instanceBlockInfo);
				}
			}
		}

		/// <summary>
		/// Places the block's obstacles, then boards if the board interval has elapsed, then extra
		/// invincible-mode obstacles, and finally flags the block as filled.
		/// </summary>
		void FillInGameObjectsToBlock(InstanceBlockInfo instanceBlockInfo)
		{
			List<int> randomIndexList = CreateObstacleRandomIndexList();
			
			// Add Obstacles
			foreach(ObstacleMarkPos obstaclePositioning in instanceBlockInfo.m_obstaclePoints)
			{
				PlaceObstacle(obstaclePositioning, 
				              randomIndexList);
			}

			// For example, boards placed at played time 42 block any further boards until played
			// time 52, even on blocks that have board points.
			if(_timeForNextAirBoard <= _gameInformation.m_playedTime)
			{ 
				if(instanceBlockInfo.m_airboardPoints.Count > 0 || instanceBlockInfo.m_billboardPoints.Count > 0)
				{
					_timeForNextAirBoard = _gameInformation.m_playedTime + BOARD_INTERVAL_TIME;
					foreach(AirBoardMarkPos airboardPositioning in instanceBlockInfo.m_airboardPoints)
					{
						// Any object still parented to the mark is detached and hidden, so a
						// reused pooled board never ends up stacked on it.
						while(airboardPositioning.transform.childCount > 0)
						{
							Transform oldChild = airboardPositioning.transform.GetChild(0);
							oldChild.SetParent(null);
							oldChild.gameObject.SetActive(false);
						}
						TextureSwapper swapper 
							= _airboardPoolList[_currentUsedAirBoardIdx].GetComponent<TextureSwapper>();
						swapper.gameObject.SetActive(true);
						swapper.RandomTexture();
						swapper.transform.SetParent(airboardPositioning.transform);
						swapper.transform.localPosition = Vector3.zero;
						swapper.transform.localRotation = Quaternion.identity;
						
						// Walks the pool round-robin, wrapping to 0 after the last entry.
						_currentUsedAirBoardIdx++;
						if(_currentUsedAirBoardIdx >= _airboardPoolList.Count)
						{
							_currentUsedAirBoardIdx = 0;
						}
					}				
					
					foreach(AirBoardMarkPos billboardPositioning in instanceBlockInfo.m_billboardPoints)
					{
						while(billboardPositioning.transform.childCount > 0)
						{
							Transform oldChild = billboardPositioning.transform.GetChild(0);
							oldChild.SetParent(null);
							oldChild.gameObject.SetActive(false);
						}	

						TextureSwapper swapper 
						= _billboardPoolList[_currentUsedBillBoardIdx].GetComponent<TextureSwapper>();
						swapper.gameObject.SetActive(true);
						swapper.RandomTexture();
						swapper.transform.SetParent(billboardPositioning.transform);
						swapper.transform.localPosition = Vector3.zero;
						swapper.transform.localRotation = Quaternion.identity;
						
						_currentUsedBillBoardIdx++;
						if(_currentUsedBillBoardIdx >= _billboardPoolList.Count)
						{
							_currentUsedBillBoardIdx = 0;
						}
					}
				}
			}

			// The extra obstacles are recorded in m_obstaclesForInvincible so that
			// OnInvincibleEffectOff can destroy them.
			if(_gameInformation.m_haveInvincibleEffect && !_gameInformation.m_haveFastStartEffect)
			{		
				randomIndexList = CreateObstacleRandomIndexList();
				foreach(ObstacleMarkPos obstaclePositioning in instanceBlockInfo.m_obstaclePointsForInvincibleEffect)
				{
					GameObject go = 
						PlaceObstacle(obstaclePositioning, 
						              randomIndexList);
					instanceBlockInfo.m_obstaclesForInvincible.Add(go);
				}	
			}

			instanceBlockInfo.m_hasSpawnedObstacles = true;
		}

		/// <summary>
		/// Handles three states. With branches present, it refills the main path if active and each
		/// active branch, and forgets the branches once all are empty. With a junction as the last
		/// main block, it spawns one branch per end transform. Otherwise it refills the main path.
		/// </summary>
		void AddNewBlock()
		{
			if(HasAlternativePaths())
			{
				// If main path active
				if(_mainBlockPath.m_active)
				{
					RefillPathWithNewBlocks(_mainBlockPath);
				}

				// Items are generated only while the main path holds blocks beyond its activated
				// ones.
				if (_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() > _mainBlockPath.m_activatedBlockCount)
				{
					GenerateItemsOnPath(_mainBlockPath);
				}

				bool isAlternativeStillActive = false;
				// Fill in alternative path
				foreach(BlockPath blockPath in _alternativePathList)
				{
					if(blockPath.m_active)
					{
						RefillPathWithNewBlocks(blockPath);
						GenerateItemsOnPath(blockPath);
					}
					// True as long as any branch still holds blocks, active or not.
					isAlternativeStillActive = isAlternativeStillActive || blockPath.GetTotalBlockCountBothActiveAndInactive() > 0;
				}

				if(!isAlternativeStillActive)
				{
					_alternativePathList.Clear();
					// Lifts the turning exclusion that was set when the branches were spawned.
					_prefabBlockManager.RemoveExcludeAllTurningBlocks();
				}
			}
			else if(_mainBlockPath.IsLastBlockAlternativePath())
			{
				if (_mainBlockPath.GetTotalBlockCountBothActiveAndInactive() > _mainBlockPath.m_activatedBlockCount)
				{
					GenerateItemsOnPath(_mainBlockPath);
				}
				int lastIndex = _mainBlockPath.m_blockInstanceList.Count;
				InstanceBlockInfo instanceBlockInfo = _mainBlockPath.m_blockInstanceList[lastIndex - 1];

				// Generator New Path 
				if(instanceBlockInfo.IsJunction())
				{
					List<Transform> blockTransforms = instanceBlockInfo.GetEndTransformList();
					for(int i = 0;i < blockTransforms.Count;++i)
					{
						BlockPath blockPath = new BlockPath(_pool, blockTransforms[i], _graphicsSetting);
						blockPath.m_maximumNumOfInstanceBlocks = (int)NUM_ACTIVE_BLOCKS;
						blockPath.m_parentPath = _mainBlockPath;
						blockPath.m_active = true;
						blockPath.m_useForAutoPlayer = false;
						_alternativePathList.Add(blockPath);
					}

					int selectedIndex = UnityEngine.Random.Range(0, _alternativePathList.Count);
					_alternativePathList[selectedIndex].m_useForAutoPlayer = true;
					_mainBlockPath.m_active = false;
					_prefabBlockManager.AddExcludeAllTurningBlocks();
				}
			}
			else
			{
				RefillPathWithNewBlocks(_mainBlockPath);
				GenerateItemsOnPath(_mainBlockPath);
			}
		}

		/// <summary>
		/// Advances the track by one block. While the main path is active, each branch loses its
		/// last block. Once the main path is down to a single activated block with no branch
		/// chosen, a random branch is selected automatically. Then refilling happens, and a change
		/// in the first block's category notifies the environment manager.
		/// </summary>
		public void AddNewBlockThenRemoveLastBlock()
		{
			_mainBlockPath.RemoveFirstBlock();
			if(_mainBlockPath.m_active)
			{			
				foreach(BlockPath blockPath in _alternativePathList)
				{
					blockPath.RemoveLastBlock();
				}
			}
			else if(_mainBlockPath.m_activatedBlockCount == 1)
			{
				SelectAlternativePathWithIndex(UnityEngine.Random.Range(0, _alternativePathList.Count));
			}
			
			AddNewBlock();

			InstanceBlockInfo firstBlockInstanceBlock = _mainBlockPath.m_firstInstanceBlock;
			if(firstBlockInstanceBlock != null)
			{
				if(firstBlockInstanceBlock.m_blockCategory != _currentBlockCategoryPlayerIn)
				{
					_currentBlockCategoryPlayerIn = firstBlockInstanceBlock.m_blockCategory;
					_environmentManager.OnEnterNewEnvironment();
				}
			}
		}
		
		/// <summary>
		/// Places an obstacle snapped against the ground mask on the obstacle layer with the
		/// Obstacle tag, and returns the created object.
		/// </summary>
		public GameObject PlaceObstacle(ObstacleMarkPos obstaclePositioning, List<int> randomIndexList)
		{
			return _obstaclePlacementManager.PlaceObstacle(_groundMask,
			                                               _obstacleLayerIndex,
			                                               OBSTACLE_TAG,
			                                               obstaclePositioning,
			                                               randomIndexList);
		}

		/// <summary>
		/// Handler for JUNCTION_SELECT_LEFT; branch 0 is treated as left.
		/// </summary>
		void OnSelectLeftJuctionPath()
		{
			SelectAlternativePathWithIndex(0);
		}

		/// <summary>
		/// Handler for JUNCTION_SELECT_RIGHT; branch 1 is treated as right.
		/// </summary>
		void OnSelectRightJuctionPath()
		{
			SelectAlternativePathWithIndex(1);
		}

		/// <summary>
		/// Merges the chosen branch into the main path. It does nothing for an index past the end,
		/// or when any branch is already inactive, which is the case after an earlier selection.
		/// </summary>
		void SelectAlternativePathWithIndex(int index)
		{
			if(index <= _alternativePathList.Count - 1)
			{
				foreach(BlockPath blockPath in _alternativePathList)
				{
					if(blockPath.m_active == false)
					{
						return;
					}
				}

				BlockPath selectedPath = _alternativePathList[index];
				// Choosing a branch that the auto player was not assigned to removes the auto
				// player.
				if(!selectedPath.m_useForAutoPlayer)
				{
					_autoPlayerController.RemoveAutoPlayer(true);
				}

				_mainBlockPath.ClearNodesAfterAlterPathSelected();
				if(_mainBlockPath.m_blockInstanceList.Count > 1)
				{
					InstanceBlockInfo lastInstanceInfo = _mainBlockPath.m_blockInstanceList[_mainBlockPath.m_blockInstanceList.Count - 1];
					// Extends the main path's last block and both splines, with width 2, through
					// the junction points leading into the chosen branch.
					foreach(Transform point in _mainBlockPath.m_alternativePointsList[index])
					{
						lastInstanceInfo.m_points.Add(point);
						_mainBlockPath.m_roadSpline.AddPointWithWidth(point.position, 2, false);
						_mainBlockPath.m_safeRoadSpline.AddPointWithWidth(point.position, 2, false);
					}
					_mainBlockPath.m_alternativePointsList.Clear();
				}
				// Items are generated after each moved block, not once at the end.
				for(int i = 0;i < selectedPath.m_blockInstanceList.Count;++i)
				{
					_mainBlockPath.AddNewBlock(selectedPath.m_blockInstanceList[i]);
					GenerateItemsOnPath(_mainBlockPath);
				}
				// The chosen branch is emptied with ClearBlockList(false) after its blocks move to
				// the main path. The other branches go inactive and drop their unspawned blocks,
				// and the list itself is cleared later by AddNewBlock.
				_mainBlockPath.m_active = true;
				selectedPath.ClearBlockList(false);
				selectedPath.m_active = false;	
				selectedPath.m_parentPath = null;

				for(int i = 0;i < _alternativePathList.Count;++i)
				{
					if(i != index)
					{
						_alternativePathList[i].m_parentPath = null;
						_alternativePathList[i].m_active = false;	
						_alternativePathList[i].ClearAllUnspawnedBlocks();
					}
				}
			}
		}
		
		/// <summary>
		/// Unmarks the previous pair before marking the new one: the begin point is index - 1 and
		/// the end point is index. For example, index 5 marks points 4 and 5. Null checks cover the
		/// start of the path, where a point may not exist.
		/// </summary>
		void RefreshActiveSplinePoints()
		{
			int blockIndex = GetBlockIndexFromPointIndex(m_currentPointIndex);
			
			if(blockIndex != this._currentBlockIndex)
			{	
				this._currentBlockIndex = blockIndex;
			}

			if(_beginCurrentSplinePoint != null)
			{
				_beginCurrentSplinePoint.ResetState();
			}
			
			if(_endCurrentSplinePoint != null)
			{
				_endCurrentSplinePoint.ResetState();
			}

			_beginCurrentSplinePoint = _mainBlockPath.GetSplinePoint(m_currentPointIndex -1);
			_endCurrentSplinePoint = _mainBlockPath.GetSplinePoint(m_currentPointIndex);
			
			if(_beginCurrentSplinePoint != null)
			{
				_beginCurrentSplinePoint.SetAsBeginCurrent();
			}
			
			if(_endCurrentSplinePoint != null)
			{
				_endCurrentSplinePoint.SetAsEndCurrent();
			}			
		}
		
		/// <summary>
		/// The window starts at the block holding the previous point, clamped to 0, and spans up to
		/// NUM_ACTIVE_BLOCKS blocks. Blocks already active stay untouched, dropped ones are
		/// deactivated, and new ones are activated. For example, [B2, B3, B4] moving to [B3, B4,
		/// B5] deactivates B2 and activates B5.
		/// </summary>
		void RefreshActiveBlockList()
		{
			int beginSplineIndex = m_currentPointIndex - 1;
			int beginBlockIndex = _mainBlockPath.GetBlockIndexFromPointIndex(beginSplineIndex);
			beginBlockIndex = Math.Max(beginBlockIndex, 0);
			
			List<InstanceBlockInfo> newDesiredBlockList = new List<InstanceBlockInfo>();
			for(int i = 0; i < NUM_ACTIVE_BLOCKS; i++)
			{
				InstanceBlockInfo block = _mainBlockPath.GetBlockInstance(beginBlockIndex + i);
				
				if(block != null)
				{
					newDesiredBlockList.Add(block);
				}
			}
			
			int index = 0;
			while(index < _activeInstanceBlockList.Count)
			{
				InstanceBlockInfo block = _activeInstanceBlockList[index];
				if(newDesiredBlockList.Contains(block))
				{
					newDesiredBlockList.Remove(block);
					index++;
				}
				else
				{
					block.Deactivate();
					_activeInstanceBlockList.RemoveAt(index);
				}
			} 
			
			for(int i = 0; i < newDesiredBlockList.Count; ++i)
			{
				InstanceBlockInfo block = newDesiredBlockList[i];
				block.Activate();
				_activeInstanceBlockList.Add(block);	
			}
		}
		
		void Awake()
		{
			_graphicsSetting = ApplicationFactory.GetGraphicSetting();

			_pool = new BlockPathPoolDecorator("BlockPathPool");
			_mainBlockPath = new BlockPath(_pool, _graphicsSetting);
			_mainBlockPath.m_active = true;

			_groundLayerIndex = LayerMask.NameToLayer(PLAYER_GROUND_LAYER_STR);
			_obstacleLayerIndex = LayerMask.NameToLayer(PLAYER_OBSTACLE_LAYER_STR);
			_unpassableObstacleLayerIndex = LayerMask.NameToLayer(PLAYER_UNPASSABLE_OBSTACLE_LAYER_STR);
			
			// A mask covering both passable and unpassable obstacle layers.
			_obstacleMask = (1 << _obstacleLayerIndex) | 
							(1 << _unpassableObstacleLayerIndex);
			
			_triggerEventLayerIndex = LayerMask.NameToLayer(TRIGGER_EVENT_LAYER_STR);

			_itemLayerIndex = LayerMask.NameToLayer(ITEM_LAYER_STR);

			_invincibleHelperLayerIndex = LayerMask.NameToLayer(INVINCIBLE_HELPER_LAYER_STR);
			_inactiveInvincibleHelperLayer = LayerMask.NameToLayer(INACTIVE_INVINCIBLE_HELPER_LAYER_STR);
			// The ground mask includes the invincible helper layer, so obstacle placement also
			// snaps against it.
			_groundMask = (1 << _groundLayerIndex)| 
						  (1 << _invincibleHelperLayerIndex);		
			
			_activeInstanceBlockList = new List<InstanceBlockInfo>();
			_alternativePathList = new List<BlockPath>();
			
			_prefabBlockManager = new PrefabBlockManager();	
			
			_itemPlacementManager = GetComponent(typeof(ItemPlacementManager)) as ItemPlacementManager;

			// Startup blocks are registered as single prefabs because Initialize looks them up
			// with GetPrefabBlockInfo.
			foreach(GameObject prefab in m_startupBlockList)
			{
				_prefabBlockManager.AddPrefab(prefab);
			}

			if(m_debugMode)
			{
				if(m_debugBlockGroupList != null && m_debugBlockGroupList.Length > 0)
				{
					// Preset Block Objects List
					foreach(GameObject prefab in m_debugBlockGroupList)
					{
						_prefabBlockManager.AddGroupPrefab(prefab);
					}
				}
			}
			else
			{
				UnityEngine.Object[] gameObjectList = Resources.LoadAll("BlockPrefabs");
				if(gameObjectList != null)
				{
					foreach(GameObject gameObject in gameObjectList)
					{
						BlockGroup blockGroup = gameObject.GetComponent(typeof(BlockGroup)) as BlockGroup;
						if(blockGroup)
						{
							_prefabBlockManager.AddGroupPrefab(gameObject);
						}
					}
				}
				_prefabBlockManager.PrintBlockGroupMapInfo();
			}

			// Runs after every prefab has been registered, so the pool covers the full set.
			_pool.WarmUpPool(_prefabBlockManager);
			
			_obstaclePlacementManager = new ObstaclePlacementManager(m_obstacleTable);
			
			_currentUsedAirBoardIdx = 0;

			_airboardPoolList = new List<GameObject>();
			_billboardPoolList =new List<GameObject>();
			_timeForNextAirBoard = 0;
		}

		/// <summary>
		/// Subscribes to junction, item, invincible, tutorial and checkpoint events, then returns
		/// to the INITIAILIZE state.
		/// </summary>
		void Start()
		{
			InitializeEventClient();
			RegisterCallBackForEvent(OnSelectLeftJuctionPath, EMTBEventType.JUNCTION_SELECT_LEFT);
			RegisterCallBackForEvent(OnSelectRightJuctionPath, EMTBEventType.JUNCTION_SELECT_RIGHT);
			RegisterCallBackForVector3fEvent(OnItemsGeneratedOnSmashedRequest, EMTBEventType.GENERATE_ITEMS_ON_SMASHED);
			RegisterCallBackForEvent(OnInvincibleEffectOn, EMTBEventType.INVINCIBLE_EFFECT_ON);
			RegisterCallBackForEvent(OnInvincibleEffectOff, EMTBEventType.INVINCIBLE_EFFECT_OFF);
			RegisterCallBackForEvent(OnTutorialEnd, EMTBEventType.TURTORIAL_SUCCESSFUL);

			RegisterCallBackForEvent(OnCheckPointEnd, EMTBEventType.CHECK_POINT_END);
			RegisterCallBackForIntEvent(OnCheckPointStart, EMTBEventType.CHECK_POINT_START);

			_itemPlacementManager.SetGameInformation(_gameInformation);

			_state = LevelConstructor.EState.INITIAILIZE;
		}

		void OnCheckPointStart(int checkPointInt)
		{
			_mainBlockPath.StartCheckPointMode();
		}
		
		void OnCheckPointEnd()
		{
			_mainBlockPath.EndCheckPointMode();
		}

		/// <summary>
		/// Adds invincible-mode obstacles to every main-path block except the one the player is in.
		/// Branch blocks get none here.
		/// </summary>
		void OnInvincibleEffectOn()
		{
			foreach (InstanceBlockInfo instanceBlockInfo in _mainBlockPath.m_blockInstanceList)
			{
				if (instanceBlockInfo != m_currentInstantBlockInfo)
				{
					List<int> randomIndexList = CreateObstacleRandomIndexList();
					foreach (ObstacleMarkPos obstaclePositioning in instanceBlockInfo.m_obstaclePointsForInvincibleEffect)
					{
						GameObject go = PlaceObstacle(obstaclePositioning, randomIndexList);
						instanceBlockInfo.m_obstaclesForInvincible.Add(go);
					}
				}
			}	
		}


		
		/// <summary>
		/// Destroys the recorded invincible obstacles on the main path and on every branch, and
		/// empties each record.
		/// </summary>
		void OnInvincibleEffectOff()
		{
			foreach(InstanceBlockInfo i in _mainBlockPath.m_blockInstanceList)
			{
				foreach(GameObject gameObject in i.m_obstaclesForInvincible)
				{
					GameObject.Destroy(gameObject);
				}
				i.m_obstaclesForInvincible.Clear();
			}

			foreach(BlockPath blockPath in _alternativePathList)
			{
				foreach(InstanceBlockInfo i in blockPath.m_blockInstanceList)
				{
					foreach(GameObject gameObject in i.m_obstaclesForInvincible)
					{
						GameObject.Destroy(gameObject);
					}
					i.m_obstaclesForInvincible.Clear();
				}
			}
		}

		/// <summary>
		/// The skill manager fills the nut-type counts and the after-flag. The returned duration is
		/// not used.
		/// </summary>
		void OnItemsGeneratedOnSmashedRequest(Vector3 position)
		{
			float time;
			bool isInvincibleOnAfter;
			Dictionary<ItemCoin.ENutCoinType, int> numOfNutTypeMap = new Dictionary<ItemCoin.ENutCoinType, int>();
			_gameInformation.m_skillManager.GetInvincibleSkillInfo(out time, out isInvincibleOnAfter, numOfNutTypeMap);
			_itemPlacementManager.GenerateItemsFromSmashed(position, 
			                                               _gameInformation.m_currentTangentDirection.normalized, 
			                                               _gameDifficultyInfo.m_currentBikeSpeed, 
			                                               isInvincibleOnAfter,
			                                               numOfNutTypeMap);
		}

		/// <summary>
		/// Converts the distance since the last obstacle into seconds at the current speed. For
		/// example, 90 units at speed 30 gives 3 seconds, which is true when the obstacle interval
		/// is 3 or less.
		/// </summary>
		bool HaveToPickObstacleBlock(BlockPath blockPath)
		{
			float lastObstacleTime = blockPath.m_distanceSinceLastObstacle / _gameDifficultyInfo.m_currentBikeSpeed;
			return lastObstacleTime >= _timeForNextObstacle;
		}

		void Update()
		{
			switch(_state)
			{
			case LevelConstructor.EState.INITIAILIZE:
				_state= LevelConstructor.EState.RUN;
				break;
			case LevelConstructor.EState.RUN:
				// Branches update only while active, so a discarded branch stops advancing.
				_mainBlockPath.Update();
				FillInGameObjectsToPath(_mainBlockPath);
				foreach(BlockPath blockPath in _alternativePathList)
				{
					if(blockPath.m_active)
					{
						blockPath.Update();
						FillInGameObjectsToPath(blockPath);
					}
				}
				break;
			default:
				break;
			}

			// Debug keys: N advances the track, R selects branch 0 and L selects branch 1.
			if(m_alllowDebugInput)
			{
				if(Input.GetKeyDown(KeyCode.N))
				{
					AddNewBlockThenRemoveLastBlock();
				}
				else if(Input.GetKeyDown(KeyCode.R))
				{
					SelectAlternativePathWithIndex(0);
				}
				else if(Input.GetKeyDown(KeyCode.L))
				{
					SelectAlternativePathWithIndex(1);
				}
			}
		}
	}
}
