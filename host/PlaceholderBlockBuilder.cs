using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Level;
using Fenrivel.Events.Trigger;
using Fenrivel.Items;

namespace Fenrivel.Host
{
	/// <summary>
	/// Builds blank placeholder block prefabs (the block art is missing), laid out as the level
	/// reads them: BeginPosition, EndPosition, Point, SafeLoc, Coin, Item and Obstacle children
	/// along a straight road BLOCK_LENGTH long or a quarter turn; a junction has one EndPosition per
	/// branch, left first, each holding its branch's Points; with <see cref="m_tricks"/> a trick
	/// block has TrickEvent triggers (enter the trick area, start at the lip, end at the landing)
	/// across the road. For every category asked for there are groups of one block: plain (SCORE_0), with obstacles (SCORE_1, SCORE_2), turning left
	/// and right, trick and junction, all from the category's connection to itself, and one plain
	/// entry group from the connection of each other category asked for; with <see cref="m_tutorial"/>
	/// also a plain TUTORIAL group for the tutorial's road.
	/// The elephant ground's entry block and the entry blocks from it carry an
	/// <see cref="ElephantGroundTrigger"/> over their road, starting and stopping the elephants.
	/// </summary>
	public static class PlaceholderBlockBuilder
	{
		public const string OBSTACLE_NAME = "Barrier";
		/// <summary>A bar across the road: on the ground it is jumped, at head height ducked under.</summary>
		public const string BAR_NAME = "Bar";
		private static readonly Vector3 BAR_SIZE = new Vector3(6.0f, 0.5f, 0.5f);
		private const float HEAD_BAR_HEIGHT = 0.4f;
		/// <summary>
		/// A block's length; a turn's arc is as long. The rider rides in the second block kept on the
		/// road (GameManager drops the first once the rider is past it), so with blocks this long a
		/// friend's ghost, put 30 units from the road's start, starts ahead of the rider.
		/// </summary>
		public const float BLOCK_LENGTH = 12.0f;
		private const float TURN_RADIUS = BLOCK_LENGTH * 2.0f / Mathf.PI;
		/// <summary>A tutorial step's blocks: a plain one, the START's, and two on to its END.</summary>
		private const int STEP_BLOCKS = 4;
		/// <summary>The road's width (SplinePoint.m_width) and a rider's height: a trigger's box spans them.</summary>
		private static readonly Vector3 TRIGGER_SIZE = new Vector3(6.0f, 4.0f, 1.0f);

		/// <summary>Whether trick blocks get their triggers (the host's --tricks).</summary>
		public static bool m_tricks;

		/// <summary>Whether the level gets tutorial groups (the host's --tutorial).</summary>
		public static bool m_tutorial;

		public static readonly BlockInfo.EBlockCategory[] ENVIRONMENT_CATEGORIES =
		{
			BlockInfo.EBlockCategory.FOREST_FLAT, BlockInfo.EBlockCategory.FOREST_UPHILL, BlockInfo.EBlockCategory.FOREST_DOWNHILL,
			BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT, BlockInfo.EBlockCategory.CAVE, BlockInfo.EBlockCategory.CASTLE,
			BlockInfo.EBlockCategory.CASTLE_INDOOR, BlockInfo.EBlockCategory.MOUNTAIN_TOP, BlockInfo.EBlockCategory.VOLCANO,
		};

		public static BlockInfo.EConnectionType GetConnection(BlockInfo.EBlockCategory category)
		{
			switch(category)
			{
			case BlockInfo.EBlockCategory.FOREST_UPHILL: return BlockInfo.EConnectionType.HILL_UP;
			case BlockInfo.EBlockCategory.FOREST_DOWNHILL: return BlockInfo.EConnectionType.HILL_DOWN;
			case BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT: return BlockInfo.EConnectionType.GRASS_FLAT;
			case BlockInfo.EBlockCategory.CAVE: return BlockInfo.EConnectionType.CAVE_FLAT;
			case BlockInfo.EBlockCategory.CASTLE: return BlockInfo.EConnectionType.CASTLE_FLAT;
			case BlockInfo.EBlockCategory.CASTLE_INDOOR: return BlockInfo.EConnectionType.CASTLE_INDOOR_FLAT;
			case BlockInfo.EBlockCategory.MOUNTAIN_TOP: return BlockInfo.EConnectionType.MOUTAIN_TOP_FLAT;
			case BlockInfo.EBlockCategory.VOLCANO: return BlockInfo.EConnectionType.VOLCANO;
			default: return BlockInfo.EConnectionType.FOREST_FLAT;
			}
		}

		/// <summary>
		/// The groups for LevelConstructor.m_debugBlockGroupList; all environment categories when
		/// none are given.
		/// </summary>
		public static GameObject[] BuildBlockGroups(params BlockInfo.EBlockCategory[] categories)
		{
			if(categories == null || categories.Length == 0)
			{
				categories = ENVIRONMENT_CATEGORIES;
			}
			List<GameObject> groups = new List<GameObject>();
			foreach(BlockInfo.EBlockCategory category in categories)
			{
				BlockInfo.EConnectionType connection = GetConnection(category);
				BlockInfo.EBlockType plainType = category == BlockInfo.EBlockCategory.FOREST_UPHILL ? BlockInfo.EBlockType.HILL_UP :
					category == BlockInfo.EBlockCategory.FOREST_DOWNHILL ? BlockInfo.EBlockType.HILL_DOWN : BlockInfo.EBlockType.FLAT;
				groups.Add(BuildGroup(category, plainType, EDifficultyScore.SCORE_0, connection, connection));
				groups.Add(BuildGroup(category, plainType, EDifficultyScore.SCORE_1, connection, connection));
				groups.Add(BuildGroup(category, plainType, EDifficultyScore.SCORE_2, connection, connection));
				groups.Add(BuildGroup(category, BlockInfo.EBlockType.TURN_LEFT, EDifficultyScore.SCORE_0, connection, connection));
				groups.Add(BuildGroup(category, BlockInfo.EBlockType.TURN_RIGHT, EDifficultyScore.SCORE_0, connection, connection));
				groups.Add(BuildGroup(category, BlockInfo.EBlockType.TRICK, EDifficultyScore.SCORE_0, connection, connection));
				groups.Add(BuildGroup(category, BlockInfo.EBlockType.JUNCTION, EDifficultyScore.SCORE_0, connection, connection));
				HashSet<BlockInfo.EConnectionType> entries = new HashSet<BlockInfo.EConnectionType>();
				foreach(BlockInfo.EBlockCategory other in categories)
				{
					if(GetConnection(other) != connection && entries.Add(GetConnection(other)))
					{
						groups.Add(BuildGroup(category, plainType, EDifficultyScore.SCORE_0, GetConnection(other), connection));
					}
				}
			}
			if(m_tutorial)
			{
				groups.Add(BuildGroup(BlockInfo.EBlockCategory.TUTORIAL, BlockInfo.EBlockType.FLAT, EDifficultyScore.SCORE_0, BlockInfo.EConnectionType.FOREST_FLAT, BlockInfo.EConnectionType.FOREST_FLAT));
			}
			return groups.ToArray();
		}

		/// <summary>
		/// The groups for LevelConstructor.m_tutorialBlockGroupList: a group of TUTORIAL blocks for each
		/// teaching step (turning, jumping, ducking), its checkpoint opened by a START trigger that
		/// teaches the control and closed by an END trigger, the jumping step with a bar on the road
		/// and the ducking one with a bar at head height just past the START; with <see cref="m_tricks"/> an ECPN_TRICK
		/// group whose checkpoint holds a trick area; then the ECPN_FINISH END.
		/// A step's group is laid out for the check point retry: a retry rebuilds the road from the block
		/// behind the rider at the START (the level keeps one), so the group begins with a plain block before the
		/// START's block, and its END sits STEP_BLOCKS blocks on, past the road a hurt rider rides in the retry's 1 s delay.
		/// </summary>
		public static GameObject[] BuildTutorialBlockGroups()
		{
			List<TriggerCheckPointEvent.ECheckPointName> names = new List<TriggerCheckPointEvent.ECheckPointName> { TriggerCheckPointEvent.ECheckPointName.ECPN_TURNING,
				TriggerCheckPointEvent.ECheckPointName.ECPN_JUMPING, TriggerCheckPointEvent.ECheckPointName.ECPN_DUCKING, TriggerCheckPointEvent.ECheckPointName.ECPN_FINISH };
			if(m_tricks)
			{
				names.Insert(3, TriggerCheckPointEvent.ECheckPointName.ECPN_TRICK);
			}
			GameObject[] groups = new GameObject[names.Count];
			for(int i = 0; i < names.Count; ++i)
			{
				ETutorialSteps step = names[i] == TriggerCheckPointEvent.ECheckPointName.ECPN_TURNING ? ETutorialSteps.START_TEACH_TURNING :
					names[i] == TriggerCheckPointEvent.ECheckPointName.ECPN_JUMPING ? ETutorialSteps.START_TEACH_JUMPING :
					names[i] == TriggerCheckPointEvent.ECheckPointName.ECPN_DUCKING ? ETutorialSteps.START_TEACH_DUCKING : ETutorialSteps.INVALID;
				groups[i] = BuildGroup(BlockInfo.EBlockCategory.TUTORIAL, BlockInfo.EBlockType.FLAT, EDifficultyScore.SCORE_0, BlockInfo.EConnectionType.FOREST_FLAT, BlockInfo.EConnectionType.FOREST_FLAT);
				List<GameObject> members = groups[i].GetComponent<BlockGroup>().m_blockMemberList;
				bool finish = names[i] == TriggerCheckPointEvent.ECheckPointName.ECPN_FINISH;
				while(!finish && members.Count < STEP_BLOCKS)
				{
					members.Add(BuildBlock(BlockInfo.EBlockCategory.TUTORIAL, BlockInfo.EBlockType.FLAT, EDifficultyScore.SCORE_0, BlockInfo.EConnectionType.FOREST_FLAT, BlockInfo.EConnectionType.FOREST_FLAT));
				}
				Transform block = members[finish ? 0 : 1].transform;
				for(int end = finish ? 1 : 0; end < 2; ++end)
				{
					TriggerCheckPointEvent trigger = AddTrigger<TriggerCheckPointEvent>(end == 0 ? block : members[members.Count - 1].transform, "CheckPoint_" + names[i] + "_" + end, RoadPosition(0.2f + 0.6f * end, 0.0f, 0.0f));
					trigger.m_checkPointName = names[i];
					trigger.m_eventTrigger = end == 0 ? EEventTrigger.START : EEventTrigger.END;
					trigger.m_tutorialStep = end == 0 ? step : ETutorialSteps.INVALID;
				}
				if(step == ETutorialSteps.START_TEACH_JUMPING || step == ETutorialSteps.START_TEACH_DUCKING)
				{
					float height = step == ETutorialSteps.START_TEACH_DUCKING ? HEAD_BAR_HEIGHT + 0.5f * BAR_SIZE.y : 0.0f;
					ObstacleMarkPos mark = AddChild(block, BlockInfo.SPLINE_OBSTACLE_OBJECT_NAME, RoadPosition(0.45f, 0.0f, 0.0f) + Vector3.up * height, Quaternion.identity).AddComponent<ObstacleMarkPos>();
					mark.m_obstacleName = BAR_NAME;
				}
				if(names[i] == TriggerCheckPointEvent.ECheckPointName.ECPN_TRICK)
				{
					AddTrickTriggers(block, 0.0f, 0.0f, 0.3f, 0.2f);
				}
			}
			return groups;
		}

		/// <summary>
		/// A plain STARTUP block, for LevelConstructor.m_startupBlockList.
		/// </summary>
		public static GameObject BuildStartupBlock()
		{
			return BuildBlock(BlockInfo.EBlockCategory.STARTUP, BlockInfo.EBlockType.FLAT, EDifficultyScore.SCORE_0,
			                  BlockInfo.EConnectionType.FOREST_FLAT, BlockInfo.EConnectionType.FOREST_FLAT);
		}

		/// <summary>
		/// A STARTUP group of two plain blocks, for LevelConstructor.m_startupBlockGroupList.
		/// </summary>
		public static BlockGroup BuildStartupBlockGroup()
		{
			GameObject group = BuildGroup(BlockInfo.EBlockCategory.STARTUP, BlockInfo.EBlockType.FLAT, EDifficultyScore.SCORE_0,
			                              BlockInfo.EConnectionType.FOREST_FLAT, BlockInfo.EConnectionType.FOREST_FLAT);
			BlockGroup blockGroup = group.GetComponent<BlockGroup>();
			blockGroup.m_blockMemberList.Add(BuildStartupBlock());
			return blockGroup;
		}

		/// <summary>
		/// The table row the placeholder obstacle marks name, for LevelConstructor.m_obstacleTable:
		/// a hurting, smashable box.
		/// </summary>
		public static ObstacleMapping[] BuildObstacleTable()
		{
			return new ObstacleMapping[] { BuildObstacle(OBSTACLE_NAME, Vector3.one), BuildObstacle(BAR_NAME, BAR_SIZE) };
		}

		static ObstacleMapping BuildObstacle(string name, Vector3 size)
		{
			GameObject barrier = NewTemplate(name);
			barrier.AddComponent<BoxCollider>().size = size;
			ObstacleInfo obstacleInfo = barrier.AddComponent<ObstacleInfo>();
			obstacleInfo.m_collideResult = ObstacleInfo.ECollideResult.ECR_HURT;
			obstacleInfo.m_destroyable = true;
			MarkAsPrefab(barrier);
			ObstacleMapping mapping = new ObstacleMapping();
			mapping.m_name = name;
			mapping.m_prefabs = new GameObject[] { barrier };
			return mapping;
		}

		/// <summary>
		/// A nut prefab of the given type (a blue or red nut for LevelConstructor.m_blueCoinPrefab
		/// or m_redCoinPrefab), picked up through its trigger sphere.
		/// </summary>
		public static Transform BuildCoin(ItemCoin.ENutCoinType coinType)
		{
			GameObject coin = NewTemplate("Coin_" + coinType);
			coin.AddComponent<SphereCollider>().isTrigger = true;
			coin.AddComponent<ItemCoin>().m_coinType = coinType;
			MarkAsPrefab(coin);
			return coin.transform;
		}

		public static GameObject BuildGroup(BlockInfo.EBlockCategory category, BlockInfo.EBlockType blockType, EDifficultyScore difficulty,
		                                    BlockInfo.EConnectionType begin, BlockInfo.EConnectionType end)
		{
			GameObject group = NewTemplate(string.Format("Group_{0}_{1}_{2}_{3}_{4}", category, blockType, difficulty, begin, end));
			BlockGroup blockGroup = group.AddComponent<BlockGroup>();
			blockGroup.m_blockCategory = category;
			blockGroup.m_blockType = blockType;
			blockGroup.m_difficulty = difficulty;
			blockGroup.m_begin = begin;
			blockGroup.m_end = end;
			blockGroup.m_blockMemberList = new List<GameObject> { BuildBlock(category, blockType, difficulty, begin, end) };
			blockGroup.m_lastBlockMemberList = new List<GameObject>();
			MarkAsPrefab(group);
			return group;
		}

		public static GameObject BuildBlock(BlockInfo.EBlockCategory category, BlockInfo.EBlockType blockType, EDifficultyScore difficulty,
		                                    BlockInfo.EConnectionType begin, BlockInfo.EConnectionType end)
		{
			GameObject block = NewTemplate(string.Format("Block_{0}_{1}_{2}_{3}_{4}", category, blockType, difficulty, begin, end));
			BlockInfo blockInfo = block.AddComponent<BlockInfo>();
			blockInfo.m_blockCategory = category;
			blockInfo.m_blockType = blockType;
			blockInfo.m_difficulty = difficulty;
			blockInfo.m_begin = begin;
			blockInfo.m_end = end;

			float turn = blockType == BlockInfo.EBlockType.TURN_LEFT ? -1.0f : blockType == BlockInfo.EBlockType.TURN_RIGHT ? 1.0f : 0.0f;
			float slope = blockType == BlockInfo.EBlockType.HILL_UP ? 0.15f : blockType == BlockInfo.EBlockType.HILL_DOWN ? -0.15f : 0.0f;
			int pointCount = blockType == BlockInfo.EBlockType.JUNCTION ? 3 : 4;
			AddChild(block.transform, BlockInfo.START_POSITION_OBJECT_NAME, Vector3.zero, Quaternion.identity);
			for(int i = 0; i < pointCount; ++i)
			{
				Vector3 position = RoadPosition(i * 0.25f, turn, slope);
				AddChild(block.transform, BlockInfo.SPLINE_POINT_OBJECT_NAME, position, Quaternion.identity).AddComponent<SplinePoint>();
				AddChild(block.transform, BlockInfo.SPLINE_SAFE_POINT_OBJECT_NAME, position, Quaternion.identity);
				AddChild(block.transform, BlockInfo.SPLINE_COIN_OBJECT_NAME, position, Quaternion.identity);
			}
			AddChild(block.transform, BlockInfo.SPLINE_ITEM_OBJECT_NAME, RoadPosition(0.5f, turn, slope), Quaternion.identity);
			int markCount = Mathf.Max(1, (int)difficulty);
			for(int i = 0; i < markCount; ++i)
			{
				ObstacleMarkPos mark = AddChild(block.transform, BlockInfo.SPLINE_OBSTACLE_OBJECT_NAME, RoadPosition(0.3f + 0.3f * i, turn, slope), Quaternion.identity).AddComponent<ObstacleMarkPos>();
				mark.m_obstacleName = OBSTACLE_NAME;
				mark.m_randomLane = true;
				mark.m_forInvincibleEffect = (difficulty == EDifficultyScore.SCORE_0);
			}

			if(m_tricks && blockType == BlockInfo.EBlockType.TRICK)
			{
				AddTrickTriggers(block.transform, turn, slope, 0.2f, 0.3f);
			}
			BlockInfo.EConnectionType elephantGround = GetConnection(BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT);
			if(category == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT ? begin != elephantGround : begin == elephantGround)
			{
				ElephantGroundTrigger trigger = AddTrigger<ElephantGroundTrigger>(block.transform, "ElephantGround", RoadPosition(0.5f, turn, slope));
				trigger.m_start = category == BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT;
				trigger.GetComponent<BoxCollider>().size = new Vector3(TRIGGER_SIZE.x, TRIGGER_SIZE.y + Mathf.Abs(slope) * BLOCK_LENGTH, BLOCK_LENGTH);
			}
			if(blockType == BlockInfo.EBlockType.JUNCTION)
			{
				for(int side = -1; side <= 1; side += 2)
				{
					Transform branchEnd = AddChild(block.transform, BlockInfo.END_POSITION_OBJECT_NAME,
					                               new Vector3(side * 0.5f * BLOCK_LENGTH, 0.0f, 1.25f * BLOCK_LENGTH), Quaternion.Euler(0.0f, side * 90.0f, 0.0f)).transform;
					for(int i = 0; i < 3; ++i)
					{
						float angle = Mathf.PI / 6.0f * i;
						Vector3 position = new Vector3(side * 0.5f * BLOCK_LENGTH * (1.0f - Mathf.Cos(angle)), 0.0f, BLOCK_LENGTH * (0.75f + 0.5f * Mathf.Sin(angle)));
						AddChild(branchEnd, BlockInfo.SPLINE_POINT_OBJECT_NAME, position, Quaternion.identity).AddComponent<SplinePoint>();
					}
				}
			}
			else
			{
				AddChild(block.transform, BlockInfo.END_POSITION_OBJECT_NAME, RoadPosition(1.0f, turn, slope), Quaternion.Euler(0.0f, turn * 90.0f, 0.0f));
			}
			MarkAsPrefab(block);
			return block;
		}

		/// <summary>
		/// A trick area's TrickEvent triggers (enter the area, start at the lip, end at the landing)
		/// at fractions from, from + step and from + 2 step of the block.
		/// </summary>
		static void AddTrickTriggers(Transform block, float turn, float slope, float from, float step)
		{
			EEventTrigger[] triggers = { EEventTrigger.ENTER_TRICK_AREA, EEventTrigger.START, EEventTrigger.END };
			for(int i = 0; i < triggers.Length; ++i)
			{
				AddTrigger<TrickEvent>(block, "TrickEvent_" + triggers[i], RoadPosition(from + step * i, turn, slope)).m_eventTrigger = triggers[i];
			}
		}

		/// <summary>
		/// The road at fraction f of a block: straight along z (with the slope), or a quarter
		/// circle to the side of the turn.
		/// </summary>
		static Vector3 RoadPosition(float f, float turn, float slope)
		{
			if(turn == 0.0f)
			{
				return new Vector3(0.0f, slope * BLOCK_LENGTH * f, BLOCK_LENGTH * f);
			}
			float angle = f * Mathf.PI * 0.5f;
			return new Vector3(turn * TURN_RADIUS * (1.0f - Mathf.Cos(angle)), 0.0f, TURN_RADIUS * Mathf.Sin(angle));
		}

		static GameObject NewTemplate(string name)
		{
			GameObject template = new GameObject(name);
			template.SetActive(false);
			return template;
		}

		/// <summary>
		/// A prefab template stays inactive itself; its copies start active.
		/// </summary>
		static void MarkAsPrefab(GameObject template)
		{
			UnityEngine.Host.Engine.MarkAsPrefab(template);
			template.SetActive(true);
		}

		static T AddTrigger<T>(Transform parent, string name, Vector3 position) where T : Component
		{
			GameObject trigger = AddChild(parent, name, position, Quaternion.identity);
			trigger.layer = LayerMask.NameToLayer(LevelConstructor.TRIGGER_EVENT_LAYER_STR);
			BoxCollider box = trigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = TRIGGER_SIZE;
			return trigger.AddComponent<T>();
		}

		static GameObject AddChild(Transform parent, string name, Vector3 position, Quaternion rotation)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent;
			child.transform.position = position;
			child.transform.rotation = rotation;
			return child;
		}
	}
}
