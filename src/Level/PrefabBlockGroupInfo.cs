/*
 * Resolves a BlockGroup's member and closing-member prefabs to PrefabBlockInfo through the manager
 * and keeps them in m_blockList, members first. CreateDuplicate gives each caller its own list: a
 * copy of that one or, for a randomized group, a chain built by walking connection types from
 * m_begin.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenrivel.Level
{
	/// <summary>
	/// A BlockGroup prefab as a list of blocks to lay in order. A randomized group draws
	/// m_randomSize chained members and one closing member anew for every duplicate.
	/// </summary>
	public class PrefabBlockGroupInfo
	{
		public BlockInfo.EBlockCategory m_blockCategory;
		public BlockInfo.EBlockType m_blockType;
		public EDifficultyScore m_difficultyScore;
		public BlockInfo.EConnectionType m_begin;
		public BlockInfo.EConnectionType m_end;
		public List<PrefabBlockInfo> m_blockList;

		private List<PrefabBlockInfo> _members = new List<PrefabBlockInfo>();
		private List<PrefabBlockInfo> _lastMembers = new List<PrefabBlockInfo>();
		private bool _randomized;
		private int _randomSize;

		public PrefabBlockGroupInfo(BlockGroup blockGroup, PrefabBlockManager prefabBlockManager)
		{
			m_blockCategory = blockGroup.m_blockCategory;
			m_blockType = blockGroup.m_blockType;
			m_difficultyScore = blockGroup.m_difficulty;
			m_begin = blockGroup.m_begin;
			m_end = blockGroup.m_end;
			_randomized = blockGroup.m_randomized;
			_randomSize = blockGroup.m_randomSize;
			AddMembers(blockGroup.m_blockMemberList, _members, prefabBlockManager);
			AddMembers(blockGroup.m_lastBlockMemberList, _lastMembers, prefabBlockManager);

			m_blockList = new List<PrefabBlockInfo>(_members);
			m_blockList.AddRange(_lastMembers);
		}

		public PrefabBlockGroupInfo CreateDuplicate()
		{
			// MemberwiseClone shares the member lists with the original. Only m_blockList is
			// replaced, so a caller editing its list leaves this template untouched.
			PrefabBlockGroupInfo duplicate = (PrefabBlockGroupInfo)MemberwiseClone();
			duplicate.m_blockList = _randomized ? PickRandomMembers() : new List<PrefabBlockInfo>(m_blockList);
			return duplicate;
		}

		List<PrefabBlockInfo> PickRandomMembers()
		{
			List<PrefabBlockInfo> blockList = new List<PrefabBlockInfo>();
			BlockInfo.EConnectionType connection = m_begin;
			// Each step picks any member whose begin matches the current connection, and repeats
			// are allowed. With m_begin A, size 2 and members A→B and B→A, the chain is A→B then
			// B→A, ending at A.
			for(int i = 0; i < _randomSize; ++i)
			{
				List<PrefabBlockInfo> fitting = _members.FindAll(b => b.m_begin == connection);
				if(fitting.Count == 0)
				{
					// No member fits, so the chain stops short of _randomSize.
					break;
				}
				PrefabBlockInfo picked = fitting[Random.Range(0, fitting.Count)];
				blockList.Add(picked);
				connection = picked.m_end;
			}
			// The closing member must join the chain's end to the group's m_end. If none does, the
			// list ends without one.
			List<PrefabBlockInfo> closing = _lastMembers.FindAll(b => b.m_begin == connection && b.m_end == m_end);
			if(closing.Count > 0)
			{
				blockList.Add(closing[Random.Range(0, closing.Count)]);
			}
			return blockList;
		}

		static void AddMembers(List<GameObject> prefabs, List<PrefabBlockInfo> members, PrefabBlockManager prefabBlockManager)
		{
			if(prefabs == null)
			{
				return;
			}
			foreach(GameObject prefab in prefabs)
			{
				PrefabBlockInfo prefabBlockInfo = prefabBlockManager.GetPrefabBlockInfo(prefab);
				// Prefabs without a BlockInfo are dropped.
				if(prefabBlockInfo != null)
				{
					members.Add(prefabBlockInfo);
				}
			}
		}
	}
}
