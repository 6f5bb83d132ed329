using UnityEngine;
using System;
using System.Collections.Generic;

namespace Fenrivel.Level
{
	/// <summary>
	/// Knows every block and block-group prefab, and picks the next group for a path: of the
	/// wanted category, starting with the connection the path ends in, of the wanted difficulty
	/// (or the next lower one that exists), and not of an excluded type.
	/// </summary>
	public class PrefabBlockManager
	{
		private Dictionary<GameObject, PrefabBlockInfo> _blockInfos = new Dictionary<GameObject, PrefabBlockInfo>();
		private Dictionary<GameObject, PrefabBlockGroupInfo> _groupInfos = new Dictionary<GameObject, PrefabBlockGroupInfo>();
		private List<PrefabBlockGroupInfo> _randomGroups = new List<PrefabBlockGroupInfo>();
		private List<PrefabBlockGroupInfo> _environmentGroups = new List<PrefabBlockGroupInfo>();
		private HashSet<BlockInfo.EBlockType> _excludedBlockTypes = new HashSet<BlockInfo.EBlockType>();
		private int _excludeAllTurningCount = 0;

		public ICollection<PrefabBlockInfo> m_prefabBlockInfos
		{
			get { return _blockInfos.Values; }
		}

		public void AddPrefab(GameObject prefab)
		{
			GetPrefabBlockInfo(prefab);
		}

		/// <summary>
		/// Registers the group for random picks.
		/// </summary>
		public void AddGroupPrefab(GameObject prefab)
		{
			PrefabBlockGroupInfo groupInfo = GetPrefabBlockGroupInfo(prefab);
			if(groupInfo != null && !_randomGroups.Contains(groupInfo))
			{
				_randomGroups.Add(groupInfo);
			}
		}

		/// <summary>
		/// Null when the object has no BlockInfo.
		/// </summary>
		public PrefabBlockInfo GetPrefabBlockInfo(GameObject prefab)
		{
			PrefabBlockInfo prefabBlockInfo;
			if(!_blockInfos.TryGetValue(prefab, out prefabBlockInfo))
			{
				BlockInfo blockInfo = prefab.GetComponent(typeof(BlockInfo)) as BlockInfo;
				if(blockInfo == null)
				{
					return null;
				}
				prefabBlockInfo = new PrefabBlockInfo(prefab, blockInfo);
				_blockInfos.Add(prefab, prefabBlockInfo);
			}
			return prefabBlockInfo;
		}

		/// <summary>
		/// Null when the object has no BlockGroup. A group met only here (startup, tutorial or
		/// revive groups) is never picked at random.
		/// </summary>
		public PrefabBlockGroupInfo GetPrefabBlockGroupInfo(GameObject prefab)
		{
			PrefabBlockGroupInfo groupInfo;
			if(!_groupInfos.TryGetValue(prefab, out groupInfo))
			{
				BlockGroup blockGroup = prefab.GetComponent(typeof(BlockGroup)) as BlockGroup;
				if(blockGroup == null)
				{
					return null;
				}
				groupInfo = new PrefabBlockGroupInfo(blockGroup, this);
				_groupInfos.Add(prefab, groupInfo);
			}
			return groupInfo;
		}

		/// <summary>
		/// Random picks are made among the groups of the map's categories from now on.
		/// </summary>
		public void SelectEnvironmentBlocks(Dictionary<BlockInfo.EBlockCategory, int> environmentRandomMap)
		{
			_environmentGroups = _randomGroups.FindAll(g => environmentRandomMap.ContainsKey(g.m_blockCategory));
		}

		public void Reset()
		{
			_excludedBlockTypes.Clear();
			_excludeAllTurningCount = 0;
		}

		public void AddExcludedBlockType(BlockInfo.EBlockType blockType)
		{
			_excludedBlockTypes.Add(blockType);
		}

		public void RemoveExcludedBlockType(BlockInfo.EBlockType blockType)
		{
			_excludedBlockTypes.Remove(blockType);
		}

		/// <summary>
		/// Counted, so an exclusion made for a fork outlives the short ones made around a pick.
		/// </summary>
		public void AddExcludeAllTurningBlocks()
		{
			_excludeAllTurningCount++;
		}

		public void RemoveExcludeAllTurningBlocks()
		{
			_excludeAllTurningCount = Math.Max(0, _excludeAllTurningCount - 1);
		}

		public PrefabBlockGroupInfo RandomPickPrefabBlockGroupInfo(PrefabBlockInfo lastPrefabBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory blockCategory)
		{
			return Pick(lastPrefabBlockInfo, difficultyScore, blockCategory, t => t != BlockInfo.EBlockType.TRICK);
		}

		public PrefabBlockGroupInfo PickOnlyTrickBlockGroup(PrefabBlockInfo lastPrefabBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory blockCategory)
		{
			return Pick(lastPrefabBlockInfo, difficultyScore, blockCategory, t => t == BlockInfo.EBlockType.TRICK);
		}

		public PrefabBlockGroupInfo PickOnlyTurningGroupBlock(PrefabBlockInfo lastPrefabBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory blockCategory)
		{
			return Pick(lastPrefabBlockInfo, difficultyScore, blockCategory, BlockInfo.IsTurningBlock);
		}

		public void PrintBlockGroupMapInfo()
		{
			foreach(BlockInfo.EBlockCategory category in Enum.GetValues(typeof(BlockInfo.EBlockCategory)))
			{
				int count = _randomGroups.FindAll(g => g.m_blockCategory == category).Count;
				if(count > 0)
				{
					Debug.Log(string.Format("Block groups {0}: {1}", category, count));
				}
			}
		}

		PrefabBlockGroupInfo Pick(PrefabBlockInfo lastPrefabBlockInfo, EDifficultyScore difficultyScore, BlockInfo.EBlockCategory blockCategory, Predicate<BlockInfo.EBlockType> typeFilter)
		{
			List<PrefabBlockGroupInfo> candidates = _environmentGroups.FindAll(g =>
				g.m_blockCategory == blockCategory &&
				(lastPrefabBlockInfo == null || g.m_begin == lastPrefabBlockInfo.m_end) &&
				typeFilter(g.m_blockType) &&
				!_excludedBlockTypes.Contains(g.m_blockType) &&
				!(_excludeAllTurningCount > 0 && BlockInfo.IsTurningBlock(g.m_blockType)));

			for(EDifficultyScore score = difficultyScore; score >= EDifficultyScore.SCORE_0; --score)
			{
				List<PrefabBlockGroupInfo> fitting = candidates.FindAll(g => g.m_difficultyScore == score);
				if(fitting.Count > 0)
				{
					return fitting[UnityEngine.Random.Range(0, fitting.Count)].CreateDuplicate();
				}
			}
			return null;
		}
	}
}
