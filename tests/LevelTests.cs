using System.Collections.Generic;
using System.IO;
using Fenrivel.Host;
using Fenrivel.Level;
using Fenrivel.Setting;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The road: block groups chosen by connection, laid end to end, spline nodes added ahead and
	/// taken away behind.
	/// </summary>
	[Collection("Engine")]
	public class LevelTests
	{
		/// <summary>
		/// Every test gets a fresh engine, seed 7, and an equal weight of 1 for each requested
		/// category.
		/// </summary>
		private static PrefabBlockManager NewManager(out GameObject[] groups, params BlockInfo.EBlockCategory[] categories)
		{
			Engine.Reset();
			UnityEngine.Random.InitState(7);
			groups = PlaceholderBlockBuilder.BuildBlockGroups(categories);
			PrefabBlockManager manager = new PrefabBlockManager();
			foreach (GameObject group in groups)
			{
				manager.AddGroupPrefab(group);
			}
			Dictionary<BlockInfo.EBlockCategory, int> map = new Dictionary<BlockInfo.EBlockCategory, int>();
			foreach (BlockInfo.EBlockCategory category in categories)
			{
				map[category] = 1;
			}
			manager.SelectEnvironmentBlocks(map);
			return manager;
		}

		[Fact]
		public void NextGroupStartsWithTheConnectionThePathEndsIn()
		{
			GameObject[] groups;
			PrefabBlockManager manager = NewManager(out groups, BlockInfo.EBlockCategory.FOREST_FLAT, BlockInfo.EBlockCategory.CAVE);
			PrefabBlockInfo forestEnd = manager.GetPrefabBlockInfo(PlaceholderBlockBuilder.BuildStartupBlock());

			for (int i = 0; i < 20; i++)
			{
				// Asking for CAVE after a forest end gives a group that connects FOREST_FLAT to
				// CAVE_FLAT and is neither turning nor trick.
				PrefabBlockGroupInfo entry = manager.RandomPickPrefabBlockGroupInfo(forestEnd, EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.CAVE);
				Assert.Equal(BlockInfo.EConnectionType.FOREST_FLAT, entry.m_begin);
				Assert.Equal(BlockInfo.EConnectionType.CAVE_FLAT, entry.m_end);
				Assert.False(BlockInfo.IsTurningBlock(entry.m_blockType));
				Assert.NotEqual(BlockInfo.EBlockType.TRICK, entry.m_blockType);

				PrefabBlockInfo caveEnd = entry.m_blockList[entry.m_blockList.Count - 1];
				PrefabBlockGroupInfo next = manager.RandomPickPrefabBlockGroupInfo(caveEnd, EDifficultyScore.SCORE_2, BlockInfo.EBlockCategory.CAVE);
				Assert.Equal(BlockInfo.EConnectionType.CAVE_FLAT, next.m_begin);
				Assert.Equal(EDifficultyScore.SCORE_2, next.m_difficultyScore);
			}

			// A missing difficulty falls to the next lower one; an unselected category gives none.
			Assert.Equal(EDifficultyScore.SCORE_2, manager.RandomPickPrefabBlockGroupInfo(forestEnd, EDifficultyScore.SCORE_5, BlockInfo.EBlockCategory.FOREST_FLAT).m_difficultyScore);
			Assert.Null(manager.RandomPickPrefabBlockGroupInfo(forestEnd, EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.VOLCANO));

			// Turning groups come only from the turning pick, and not while a fork excludes them.
			Assert.True(BlockInfo.IsTurningBlock(manager.PickOnlyTurningGroupBlock(forestEnd, EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.FOREST_FLAT).m_blockType));
			// Exclusions are counted: after two adds and one remove, turning groups are still
			// excluded.
			manager.AddExcludeAllTurningBlocks();
			manager.AddExcludeAllTurningBlocks();
			manager.RemoveExcludeAllTurningBlocks();
			Assert.Null(manager.PickOnlyTurningGroupBlock(forestEnd, EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.FOREST_FLAT));
			Assert.Equal(BlockInfo.EBlockType.TRICK, manager.PickOnlyTrickBlockGroup(forestEnd, EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.FOREST_FLAT).m_blockType);
		}

		[Fact]
		public void BlocksAreLaidEndToEndAndTheRoadIsTakenAwayBehind()
		{
			GameObject[] groups;
			PrefabBlockManager manager = NewManager(out groups, BlockInfo.EBlockCategory.FOREST_FLAT);
			// A fresh random path, so no saved graphics settings are read.
			GraphicsSetting graphics = GraphicsSetting.Deserialize(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			BlockPathPoolDecorator pool = new BlockPathPoolDecorator("BlockPathPool");
			BlockPath path = new BlockPath(pool, graphics);
			path.m_active = true;

			PrefabBlockInfo last = manager.GetPrefabBlockInfo(PlaceholderBlockBuilder.BuildStartupBlock());
			path.AddNewBlock(last, false);
			for (int i = 0; i < 6; i++)
			{
				// Even steps add a turning group and odd steps a random one.
				PrefabBlockGroupInfo group = i % 2 == 0
					? manager.PickOnlyTurningGroupBlock(path.GetLastPrefabBlockInfo(), EDifficultyScore.SCORE_0, BlockInfo.EBlockCategory.FOREST_FLAT)
					: manager.RandomPickPrefabBlockGroupInfo(path.GetLastPrefabBlockInfo(), EDifficultyScore.SCORE_1, BlockInfo.EBlockCategory.FOREST_FLAT);
				// Junction groups are not added, and the step is repeated so that six groups go
				// on.
				if (group.m_blockType == BlockInfo.EBlockType.JUNCTION)
				{
					i--;
					continue;
				}
				path.AddNewGroupBlock(group);
			}
			// With a limit of five, two of the seven blocks wait inactive.
			path.m_maximumNumOfInstanceBlocks = 5;
			path.OnFinishInitialized();
			Assert.Equal(5, path.m_activatedBlockCount);
			Assert.Equal(7, path.GetTotalBlockCountBothActiveAndInactive());
			// Update keeps the count at the limit.
			path.Update();
			Assert.Equal(5, path.m_activatedBlockCount);

			// Each block begins where the one before ends, and its Points continue the road spline.
			int node = 0;
			for (int b = 0; b < path.m_activatedBlockCount; b++)
			{
				InstanceBlockInfo block = path.GetBlockInstance(b);
				if (b > 0)
				{
					Assert.True(Vector3.Distance(path.GetBlockInstance(b - 1).GetEndTransformList()[0].position, block.m_beginTransform.position) < 0.01f);
				}
				foreach (Transform point in block.m_points)
				{
					Assert.True(Vector3.Distance(point.position, path.m_roadSpline.GetPoint(node)) < 0.01f);
					Assert.Equal(b, path.GetBlockIndexFromPointIndex(node));
					node++;
				}
			}
			Assert.Equal(node, path.m_roadSpline.m_nodeCount);
			Assert.Equal(node, path.m_safeRoadSpline.m_nodeCount);
			// A point index past the last node maps to the block count.
			Assert.Equal(path.m_activatedBlockCount, path.GetBlockIndexFromPointIndex(node));

			// Taking the first block away frees room: the next Update places a queued block.
			InstanceBlockInfo second = path.GetBlockInstance(1);
			int firstCount = path.GetBlockInstance(0).m_points.Count;
			// Removing the first block drops its points from the spline's start, so the second
			// block's first point becomes node 0.
			path.RemoveFirstBlock();
			Assert.Same(second, path.m_firstInstanceBlock);
			Assert.Equal(node - firstCount, path.m_roadSpline.m_nodeCount);
			Assert.True(Vector3.Distance(second.m_points[0].position, path.m_roadSpline.GetPoint(0)) < 0.01f);
			// The freed place goes to a waiting block: five stay active, and the total falls from
			// seven to six.
			path.Update();
			Assert.Equal(5, path.m_activatedBlockCount);
			Assert.Equal(6, path.GetTotalBlockCountBothActiveAndInactive());
		}
	}
}
